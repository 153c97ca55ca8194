/*
 * Outputs the location of a Quadri point feature as one Rhino point in current document units.
 * Inputs that are not point features give no output.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Vianova.Novapoint.Service;
using Vianova.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;
using Point = Vianova.Novapoint.Service.Point;

namespace Quadri_Grasshopper_Connector
{
    public class comp_SelectQuadriPoint : GH_Component
    {
        private GH_ObjectWrapper inputObject;
        /// <summary>
        /// Holds the last computed point; it is reassigned on every successful solve.
        /// </summary>
        private Point3d outputPoint;

        public comp_SelectQuadriPoint() : base(strComp.PointSelector, strComp.PointSelector, strComp.PointSelector_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Features) { }
        public override GH_Exposure Exposure { get => GH_Exposure.tertiary; }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.Features, strParam.Features_short, strParam.Features_desc, GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter(strParam.Point, strParam.Point_short, strParam.Point_desc, GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Called at the start of every solve, before any input is checked.
            TaskConnectionManager.VersionNumberCheckFlag(false);

            // Get Input
            if (!DA.GetData(0, ref inputObject))
            {
                return;
            }
            
            // Set Output

            if (!(inputObject?.Value is QuadriFeature quadriFeature))
            {
                return;
            }

            // Other feature types end the solve with no output and no message.
            if (quadriFeature.QuadriType != QuadriType.POINT)
            {
                return;
            }

            UnitSystem unitSystem = UnitConverter.GetCurrentUnitSystem();
            // Converts from meters using the unit system read just above.
            outputPoint = GetPointFromPoint(quadriFeature, unitSystem);
            DA.SetData(0, outputPoint);
        }

        private Point3d GetPointFromPoint(QuadriFeature inputPointFeature, UnitSystem inputUnitSystem)
        {
            // Starts at the origin, so a POINT feature whose geometry is not an NDAPI_Point
            // outputs (0, 0, 0).
            Point3d pointToReturn = new Point3d();
            if (inputPointFeature.QuadriType == QuadriType.POINT)
            {
                
                // Only this geometry type is converted; any other leaves the origin in place.
                if (inputPointFeature.Geometry is NDAPI_Point point)
                {
                    pointToReturn = UnitConverter.ConvertPointFromMeter(point, inputUnitSystem);
                }
            }
            return pointToReturn;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Quadri_Point_Selector_24x24;

        public override Guid ComponentGuid => new Guid("3143b323-96df-4273-b808-6680793056b3");
    }
}
