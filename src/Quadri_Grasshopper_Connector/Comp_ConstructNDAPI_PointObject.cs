/*
 * Turns each input point into its own QuadriPoint in metres and outputs them as a list. Every
 * point gets the same export-property list. An empty point list is reported as an error instead of
 * producing an empty output, and a missing input ends the solve silently.
 */
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;
using Rhino;

namespace Quadri_Grasshopper_Connector
{
    public class comp_ConstructNDAPI_Point : GH_Component
    {
        private readonly List<Point3d> _pointList = new List<Point3d>();
        /// <summary>
        /// Built fresh on every solve and handed to SetDataList; it is cleared first because the
        /// instance persists across iterations.
        /// </summary>
        private readonly List<QuadriPoint> _outputList = new List<QuadriPoint>();
        private readonly List<KeyValuePair<string, string>> _exportProperties = new List<KeyValuePair<string, string>>();

        public comp_ConstructNDAPI_Point()
          : base(strComp.constructNDAPIPoint, strComp.constructNDAPIPoint, strComp.constructNDAPIPoint_desc,
              GH_menu.Category_Quadri, GH_menu.SubCategory_Export)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
       
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter(strParam.Point, strParam.Point_short, strParam.Point_desc, GH_ParamAccess.list);
            pManager.AddGenericParameter(strParam.ExportProps, strParam.ExportProps_short, strParam.ExportProps_desc, GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Quadri Point", "QP", "Quadri point ready for export to a Quadri model.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Called before anything else, so it runs even when an input is missing.
            TaskConnectionManager.VersionNumberCheckFlag(false);

            _pointList.Clear();
            _exportProperties.Clear();
            _outputList.Clear();

            // Either input missing ends the solve before the empty-list check, with no message.
            if (!DA.GetDataList(0, _pointList)) return;
            if (!DA.GetDataList(1, _exportProperties)) return;

            // An empty point list reaches this point only when the input provided no items; it is
            // reported as an error.
            if (_pointList == null || _pointList.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to collect input point.");
                return;
            }

            UnitSystem unit = UnitConverter.GetCurrentUnitSystem();

            foreach (Point3d p in _pointList)
            {
                // Each point becomes its own QuadriPoint, so five input points yield five output
                // objects.
                QuadriPoint output = new QuadriPoint(UnitConverter.ConvertPointToMeter(p, unit));
                // The same _exportProperties list is passed to every point, so all outputs get
                // identical properties.
                output.AddExportProperties(_exportProperties);
                _outputList.Add(output);
            }

            // All results are written at once after the loop, so a list output of length n matches
            // the n input points.
            DA.SetDataList(0, _outputList);
        }

        protected override Bitmap Icon => Properties.Resources.Construct_Quadri_Point_24x24;

        public override Guid ComponentGuid => new Guid("ef04ff3f-83ac-4f99-a3d4-e7433ad030e1");
    }
}
