/*
 * Builds an extrusion solid by sweeping one section ring along a polyline path. The section comes
 * from generic input parsed by ExtrudeRing, and the path points are converted to metres. The ring
 * must parse to a valid type and lie in one of the global planes, and the path needs at least two
 * points. After these checks the ring's base and reference point are translated and
 * ExtrusionFunctions.SetExtrusionSolid builds the solid, which is wrapped in a QuadriExtrusion
 * with the export properties attached.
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
    public class comp_ConstructNDAPI_ExtrusionSolid : GH_Component
    {
        /// <summary>
        /// Replaces the two input lists with new empty ones; SolveInstance calls it right before
        /// reading inputs.
        /// </summary>
        private void RefreshLists()
        {
            _inputVertices = new List<Point3d>();
            _genericOuterRingInput = new List<object>();
        }

        /// <summary>
        /// Path vertices in document units; they are converted only when copied into the
        /// NDAPI_LineString.
        /// </summary>
        List<Point3d> _inputVertices = new List<Point3d>();

        /// <summary>
        /// Kept as object because the section input is generic, and ExtrudeRing decides what the
        /// items are.
        /// </summary>
        List<object> _genericOuterRingInput = new List<object>();

        List<KeyValuePair<string, string>> _inputProperties = new List<KeyValuePair<string, string>>();

        public comp_ConstructNDAPI_ExtrusionSolid()
          : base(strComp.QuadriExtrusion, strComp.QuadriExtrusion, strComp.QuadriExtrusion_desc,
              GH_menu.Category_Quadri, GH_menu.SubCategory_Utilities)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.OuterSection, strParam.OuterSection_short, strParam.OuterSection_desc, GH_ParamAccess.list);
            pManager.AddPointParameter(strParam.Path, strParam.Path_short, strParam.Path_desc, GH_ParamAccess.list);
            pManager.AddGenericParameter(strParam.ExportProps, strParam.ExportProps_short, strParam.ExportProps_desc, GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.QuadriGeometry, strParam.QuadriGeometry_short, strParam.QuadriGeometry_desc, GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            _inputVertices.Clear();
            _inputProperties.Clear();
            _genericOuterRingInput.Clear();

            TaskConnectionManager.VersionNumberCheckFlag(false);

            RefreshLists();

            // Any missing input ends the solve silently, before the unit system is read or the
            // ring is parsed.
            if (!DA.GetDataList(0, _genericOuterRingInput)) return;
            if (!DA.GetDataList(1, _inputVertices)) return;
            if (!DA.GetDataList(2, _inputProperties)) return;

            UnitSystem unit = UnitConverter.GetCurrentUnitSystem();

            // ExtrudeRing parses the generic section with the current units; the checks below read
            // its RingType and GlobalPlane.
            ExtrudeRing outerRing = new ExtrudeRing(_genericOuterRingInput, unit);

            // The ring's own validity is checked before the path or plane, so an unreadable
            // section is reported first.
            if (outerRing.RingType == RingType.INVALID)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid input: 'Outer Ring'");
                return;
            }

            // A path needs a start and an end point, so at least two vertices are required; one
            // point cannot give an extrusion direction.
            if (_inputVertices.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient number of vertices in input path.");
                return;
            }

            // The ring must lie in one of the global planes; a ring in a tilted plane is rejected
            // here instead of being projected.
            if (outerRing.GlobalPlane.PlaneCoord == Coord.INVALID)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The inner ring and/or the outer ring is not defined in one of the global 2d planes.");
                return;
            }

            // The path is rebuilt in metres point by point, keeping the input order, which sets
            // the sweep direction.
            NDAPI_LineString path = new NDAPI_LineString();

            foreach (Point3d p in _inputVertices)
            {
                path.Points.Add(UnitConverter.ConvertPointToMeter(p, unit));
            }

            // Called only after every check has passed and before the solid is built, so the ring
            // is in its final state when SetExtrusionSolid reads it.
            outerRing.TranslateBaseAndReferencePoint();

            // Success comes back through the out flag, and solid is used only when it is true.
            NDAPI_ExtrusionSolid solid = ExtrusionFunctions.SetExtrusionSolid(outerRing, path, out bool successful);

            if (!successful)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create Quadri Extrusion.");
                return;
            }

            QuadriExtrusion result = new QuadriExtrusion(solid);
            result.AddExportProperties(_inputProperties);

            DA.SetData(0, result);
        }

        protected override Bitmap Icon => Properties.Resources.Quadri_extrusion_24x24;

        public override Guid ComponentGuid => new Guid("c6cce905-774a-4bfb-bf8d-caa6f069fe7d");
    }
}
