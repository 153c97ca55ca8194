/*
 * Converts an ordered list of Grasshopper points into an NDAPI_LineString in metres and wraps it
 * in a QuadriLineString with the given export properties. Each point keeps its input order, so the
 * line's vertex sequence follows the list. No point count is checked, so an empty point list still
 * produces an output.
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
    public class comp_ConstructNDAPI_Linestring : GH_Component
    {
        /// <summary>
        /// Readonly lists are reused across solves and must be cleared at the start of each one,
        /// not replaced.
        /// </summary>
        private readonly List<Point3d> _inputList = new List<Point3d>();

        private readonly List<KeyValuePair<string, string>> _inputProperties = new List<KeyValuePair<string, string>>();

        public comp_ConstructNDAPI_Linestring()
          : base(strComp.constructNDAPILinestring, strComp.constructNDAPILinestring, strComp.constructNDAPILinestring_desc,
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
            pManager.AddGenericParameter(strParam.Line, strParam.Line_short, strParam.Line_desc, GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            _inputList.Clear();
            // A new line is created on every solve, so points from an earlier iteration never
            // carry over into this output.
            NDAPI_LineString outputLine = new NDAPI_LineString();
            _inputProperties.Clear();

            TaskConnectionManager.VersionNumberCheckFlag(false);

            // When either input is missing the solve ends silently and the output stays empty.
            if (!DA.GetDataList(0, _inputList)) return;
            if (!DA.GetDataList(1, _inputProperties)) return;

            UnitSystem unit = UnitConverter.GetCurrentUnitSystem();

            // convert inputList to NDAPI_LineString
            foreach (Point3d p in _inputList)
            {
                // The unit system is read once before the loop, so every point is converted with
                // the same units.
                outputLine.Points.Add(UnitConverter.ConvertPointToMeter(p, unit));
            }

            // The properties are attached to the wrapper, not to the raw NDAPI_LineString.
            QuadriLineString output = new QuadriLineString(outputLine);
            output.AddExportProperties(_inputProperties);
            DA.SetData(0, output);
        }

        protected override Bitmap Icon => Properties.Resources.Construct_Quadri_Line_24x24;

        public override Guid ComponentGuid => new Guid("A1982439-8796-4327-98E9-71B4A1006494");
    }
}
