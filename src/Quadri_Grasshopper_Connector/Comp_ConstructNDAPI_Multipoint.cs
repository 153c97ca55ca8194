/*
 * Collects Grasshopper points into one NDAPI_MultiPoint in metres and outputs it as a single
 * QuadriMultiPoint carrying the export properties. Both inputs are required, and an empty point
 * list still produces an output. Unlike the other components here, the version-check call comes
 * after the inputs are read, so a missing input skips it.
 */
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using Vianova.Novapoint.Service.Geometry;

namespace Quadri_Grasshopper_Connector
{
    public class comp_ConstructNDAPI_Multipoint : GH_Component
    {
        private List<Point3d> inputPoints = new List<Point3d>();
        /// <summary>
        /// Replaced with a new instance on every solve rather than cleared, so each output gets its
        /// own multipoint.
        /// </summary>
        private NDAPI_MultiPoint outputMultipoint = new NDAPI_MultiPoint();
        private List<KeyValuePair<string, string>> inputProperties = new List<KeyValuePair<string, string>>();

        public comp_ConstructNDAPI_Multipoint()
          : base(strComp.constructNDAPIMultipoint, strComp.constructNDAPIMultipoint, strComp.constructNDAPIMultipoint_desc,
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
            pManager.AddGenericParameter(strParam.MultiPoint, strParam.MultiPoint_short, strParam.MultiPoint_desc, GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            inputPoints.Clear();
            inputProperties.Clear();

            // A missing input returns before VersionNumberCheckFlag, so that call runs only when
            // both inputs are present.
            if (!DA.GetDataList(0, inputPoints)) return;
            if (!DA.GetDataList(1, inputProperties)) return;

            // The new instance keeps points from the previous iteration out of this solve's
            // result.
            outputMultipoint = new NDAPI_MultiPoint();

            TaskConnectionManager.VersionNumberCheckFlag(false);

            UnitSystem unit = UnitConverter.GetCurrentUnitSystem();

            foreach (Point3d p in inputPoints)
            {
                // Points are added one at a time through AddGeometry, each converted with the unit
                // system read above.
                outputMultipoint.AddGeometry(UnitConverter.ConvertPointToMeter(p, unit));
            }

            // One output item holds all the points, unlike the point component, which outputs one
            // object per input point.
            QuadriMultiPoint output = new QuadriMultiPoint(outputMultipoint);
            output.AddExportProperties(inputProperties);
            DA.SetData(0, output);
        }

        protected override Bitmap Icon => Properties.Resources.Construct_Quadri_Multipoint_24x24;

        public override Guid ComponentGuid => new Guid("a2752902-18ca-4fb2-ab25-346f1edeb2c8");
    }
}
