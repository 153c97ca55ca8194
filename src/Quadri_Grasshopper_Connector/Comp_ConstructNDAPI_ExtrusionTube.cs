/*
 * Builds a hollow extrusion by sweeping an outer and an inner section ring along one polyline
 * path. Both rings are parsed from generic input by ExtrudeRing with the current units, and both
 * must be valid and lie in a global plane. The path needs at least two points and is converted to
 * metres. After both rings have their base and reference point translated, the overload of
 * ExtrusionFunctions.SetExtrusionSolid that takes two rings builds the solid. It is returned as a
 * QuadriExtrusion with export properties, and any failed check reports an error and leaves the
 * output unset.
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
    public class comp_ConstructNDAPI_ExtrusionTube : GH_Component
    {
        List<Point3d> inputVertices = new List<Point3d>();

        /// <summary>
        /// Both ring inputs are generic and kept as object lists until ExtrudeRing interprets them.
        /// </summary>
        List<object> genericInnerRingInput = new List<object>();
        List<object> genericOuterRingInput = new List<object>();

        List<KeyValuePair<string, string>> inputProperties = new List<KeyValuePair<string, string>>();

        public comp_ConstructNDAPI_ExtrusionTube()
          : base(strComp.QuadriExtrusionTube, strComp.QuadriExtrusionTube, strComp.QuadriExtrusionTube_desc,
              GH_menu.Category_Quadri, GH_menu.SubCategory_Utilities)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.OuterSection, strParam.OuterSection_short, strParam.OuterSection_desc, GH_ParamAccess.list);
            pManager.AddGenericParameter(strParam.InnerSection, strParam.InnerSection_short, strParam.InnerSection_desc, GH_ParamAccess.list);
            pManager.AddPointParameter(strParam.Path, strParam.Path_short, strParam.Path_desc, GH_ParamAccess.list);
            pManager.AddGenericParameter(strParam.ExportProps, strParam.ExportProps_short, strParam.ExportProps_desc, GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.QuadriGeometry, strParam.QuadriGeometry_short, strParam.QuadriGeometry_desc, GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            inputVertices.Clear();
            inputProperties.Clear();
            genericInnerRingInput.Clear();
            genericOuterRingInput.Clear();

            TaskConnectionManager.VersionNumberCheckFlag(false);

            // All four inputs are required, so a missing inner ring stops the solve silently just
            // like a missing path.
            if (!DA.GetDataList(0, genericOuterRingInput)) return;
            if (!DA.GetDataList(1, genericInnerRingInput)) return;
            if (!DA.GetDataList(2, inputVertices)) return;
            if (!DA.GetDataList(3, inputProperties)) return;

            UnitSystem unit = UnitConverter.GetCurrentUnitSystem();

            // Each ring is parsed on its own with the same unit system, so both sections and the
            // path share one scale.
            ExtrudeRing outerRing = new ExtrudeRing(genericOuterRingInput, unit);
            ExtrudeRing innerRing = new ExtrudeRing(genericInnerRingInput, unit);

            // The outer ring is checked before the inner one, so when both are invalid only the
            // outer-ring error is shown.
            if (outerRing.RingType == RingType.INVALID)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid input: 'Outer Ring'");
                return;
            }

            if (innerRing.RingType == RingType.INVALID)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid input: 'Inner Ring'");
                return;
            }

            // At least two path points are needed to define a direction, the same minimum as for
            // the solid extrusion.
            if (inputVertices.Count < 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Insufficient number of vertices in input path.");
                return;
            }

            // A single message covers both rings because either one can fail the global-plane
            // test.
            if (innerRing.GlobalPlane.PlaneCoord == Coord.INVALID || outerRing.GlobalPlane.PlaneCoord == Coord.INVALID)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The inner ring and/or the outer ring is not defined in one of the global 2d planes.");
                return;
            }

            NDAPI_LineString path = new NDAPI_LineString();

            // The vertices are converted to metres in input order, so the first point is where the
            // sweep starts.
            foreach (Point3d p in inputVertices)
            {
                path.Points.Add(UnitConverter.ConvertPointToMeter(p, unit));
            }

            // Both rings are translated after all checks and before the solid is built, and both
            // go through the same step.
            innerRing.TranslateBaseAndReferencePoint();
            outerRing.TranslateBaseAndReferencePoint();

            // The inner ring is passed first; this argument order belongs to the two-ring overload
            // and differs from the solid-extrusion call.
            NDAPI_ExtrusionSolid solid = ExtrusionFunctions.SetExtrusionSolid(innerRing, outerRing, path, out bool successful); 

            if (!successful)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create Quadri Extrusion.");
                return;
            }

            // A QuadriExtrusion wraps the same type of solid as the solid extrusion, so consumers
            // do not need to know the solid is hollow.
            QuadriExtrusion result = new QuadriExtrusion(solid);
            result.AddExportProperties(inputProperties);

            DA.SetData(0, result);
        }

        protected override Bitmap Icon => Properties.Resources.Quadri_hollow_extrusion_24x24;

        public override Guid ComponentGuid => new Guid("f6bb88e2-6605-4b37-aa2a-55a2d665f631");
    }

}
