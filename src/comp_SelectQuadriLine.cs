/*
 * Turns a Quadri line feature into a list of Rhino points in the current document units. A plain
 * polyline gives its vertices. A design curve gives the vertices of its computed curve, if one
 * exists. Any input that is not a line feature produces no output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class comp_SelectQuadriLine : GH_Component
    {
        /// <summary>
        /// Last wrapper read from input 0.
        /// </summary>
        private GH_ObjectWrapper inputObject;
        private List<Point3d> outputPointList = new List<Point3d>();

        /// <summary>
        /// Name, nickname, description and menu placement all come from the shared strComp and
        /// GH_menu resources.
        /// </summary>
        public comp_SelectQuadriLine() : base(strComp.LineSelector, strComp.LineSelector, strComp.LineSelector_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Features) { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.Features, strParam.Features_short, strParam.Features_desc, GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Registered as a generic parameter, though only Point3d values are written to it.
            pManager.AddGenericParameter(strParam.Point, strParam.Point_short, strParam.Point_desc, GH_ParamAccess.list);
        }


        /// <summary>
        /// Input checks come first, so the list is only reset and refilled for a valid line
        /// feature.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Get Input
            if (!DA.GetData(0, ref inputObject))
            {
                return;
            }

            // Set Output
            if (!(inputObject?.Value is QuadriFeature quadriFeature))
            {
                // A null wrapper or a non-feature value ends the solve without a message.
                return;
            }

            // Only LINE features continue; other types return silently.
            if (quadriFeature.QuadriType != QuadriType.LINE)
            {
                return;
            }
            // Called only after the input has been confirmed as a line feature.
            TaskConnectionManager.VersionNumberCheckFlag(false);
            // Reset
            outputPointList.Clear();

            UnitSystem unitSystem = UnitConverter.GetCurrentUnitSystem();
            // The field is replaced by a freshly built list, so nothing from earlier solves
            // carries over.
            outputPointList = GetPolylineVerticesIfQuadriLine(quadriFeature, unitSystem);

            DA.SetDataList(0, outputPointList);
        }

        /// <summary>
        /// Converts each stored vertex from meters into the given unit system, keeping vertex
        /// order; any other geometry type gives an empty list.
        /// </summary>
        private List<Point3d> GetPolylineVerticesIfQuadriLine(QuadriFeature inputFeature, UnitSystem inputUnitSystem)
        {
            List<Point3d> pointList = new List<Point3d>();

            // For Line from Element
            if (inputFeature.Geometry is NDAPI_Polyline quadriPolyline)
            {
                // Used when the feature's geometry is a polyline.
                foreach (PolylineVertex vertex in quadriPolyline.Vertices)
                {
                    Point3d point = UnitConverter.ConvertPointFromMeter(vertex, inputUnitSystem);
                    pointList.Add(point);
                }
            }
            // For Line from Design Curve (Profile, Track, ...)
            else if (inputFeature.Geometry is NDAPI_DesignCurve quadriDesignCurve)
            {
                // A design curve with no computed curve yields an empty list rather than an error.
                if (quadriDesignCurve.ComputedCurve != null)
                {
                    foreach (PolylineVertex vertex in quadriDesignCurve.ComputedCurve.Vertices)
                    {
                        Point3d point = UnitConverter.ConvertPointFromMeter(vertex, inputUnitSystem);
                        pointList.Add(point);
                    }
                }
            }
            // Can be empty, in which case the output is an empty list.
            return pointList;
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Quadri_Line_Selector_24x24;

        public override Guid ComponentGuid => new Guid("d4b1c0f3-a0e3-4dc8-ba68-d31d89452f9d");
    }
}
