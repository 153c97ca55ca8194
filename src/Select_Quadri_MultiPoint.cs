/*
 * Extracts the points of a Quadri multipoint feature as Rhino points. SolveInstance takes one
 * wrapped object and stops silently unless it holds a QuadriFeature of type MULTIPOINT.
 * GetPointsFromMultipoint then converts each non-null NDAPI point with UnitConverter into the unit
 * system read at the start of the solve, and the list goes to the single Point output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Novapoint.Service.TaskConnector;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;
using Vianova.Novapoint.Service.Geometry;

namespace Quadri_Grasshopper_Connector
{
    public class comp_SelectQuadriMultiPoint : GH_Component
    {
        private GH_ObjectWrapper inputObject;
        private List<Point3d> outputPointList = new List<Point3d>();

        /// <summary>
        /// Initializes a new instance of the comp_SelectQuadriMultiPoint class.
        /// </summary>
        public comp_SelectQuadriMultiPoint()
          : base(strComp.MultiPointSelector, strComp.MultiPointSelector, strComp.MultiPointSelector_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Features)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(
                strParam.Features, strParam.Features_short, strParam.Features_desc, GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter(
                strParam.Point, strParam.Point_short, strParam.Point_desc, GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //make the automatic version number check message popup appear immediately.
            TaskConnectionManager.VersionNumberCheckFlag(false);

            outputPointList.Clear();

            if (!DA.GetData(0, ref inputObject))
            {
                return;
            }

            // The type pattern rejects a null wrapper, a null value and any other object type
            // alike; no message is added, so the output stays empty.
            if (inputObject?.Value is not QuadriFeature multiPointFeature)
            {
                return;
            }

            if (multiPointFeature.QuadriType != QuadriType.MULTIPOINT)
            {
                return;
            }

            UnitSystem currentUnitSystem = UnitConverter.GetCurrentUnitSystem();
            outputPointList = GetPointsFromMultipoint(multiPointFeature, currentUnitSystem);

            DA.SetDataList(0, outputPointList);
        }

        private List<Point3d> GetPointsFromMultipoint(QuadriFeature inputMultipointFeature, UnitSystem inputUnitSystem)
        {
            var pointConvertedList = new List<Point3d>();

            // Repeats the type check so that, called alone, the method returns an empty list for
            // other features; geometry that is not an NDAPI_MultiPoint also gives an empty list.
            if (inputMultipointFeature.QuadriType == QuadriType.MULTIPOINT)
            {
                if (inputMultipointFeature.Geometry is NDAPI_MultiPoint multiPoint)
                {
                    foreach (NDAPI_Point item in multiPoint.Geometries)
                    {
                        // Null entries are skipped, so the result can be shorter than Geometries:
                        // three entries with one null give two points.
                        if (item != null)
                        {
                            Point3d point = UnitConverter.ConvertPointFromMeter(item, inputUnitSystem);
                            pointConvertedList.Add(point);
                        }
                    }
                }
            }

            return pointConvertedList;
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.Quadri_Multipoint_Selector_24x24; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            get { return new System.Guid("5bcbc450-eb6b-40ae-b666-5d532ede4e3c"); }
        }
    }
}
