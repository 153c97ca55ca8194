/*
 * Exposes a Quadri alignment feature to Grasshopper. It samples the alignment's full geometry at a
 * chosen chord height and outputs points, chainages and chainage–point pairs. It also outputs one
 * semicolon-separated text line per horizontal, vertical and vertical-PI element. Alignment values
 * come in meters and are scaled into the current Rhino unit system before output. The output lists
 * are fields that persist between solves, so SolveInstance resets them at the start of every run.
 * The nested wrapper classes scale an element's values from meters, format them as text, then
 * scale them back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Novapoint.Service.TaskConnector;
using Vianova.Novapoint.Service.Geometry;
using Point = Vianova.Novapoint.Service.Point;

namespace Quadri_Grasshopper_Connector
{
    public class comp_SelectQuadriAlignment : GH_Component
    {
        /// <summary>
        /// Holds the last wrapper read from input 0; overwritten on each solve.
        /// </summary>
        private GH_ObjectWrapper inputObject;
        /// <summary>
        /// Chord height passed to GetFullGeometry; as a field it keeps the previous run's value
        /// unless reset in SolveInstance.
        /// </summary>
        private double chordheight = 0.001;

        /// <summary>
        /// The three output collections below are filled in parallel, so index i in each refers to
        /// the same sampled point.
        /// </summary>
        private List<Point3d> outputPointList = new List<Point3d>();
        private List<double> outputChainageList = new List<double>();
        private List<KeyValuePair<double, Point3d>> outputGeomList = new List<KeyValuePair<double, Point3d>>();
        private List<KeyValuePair<double, Point2d>> outputVGeomList = new List<KeyValuePair<double, Point2d>>();
        private List<KeyValuePair<double, Point2d>> outputHGeomList = new List<KeyValuePair<double, Point2d>>();
        private List<QuadriFeature> inputFeatureList = new List<QuadriFeature>();
        private List<string> outputVertElements = new List<string>();
        private List<string> outputVertPIElements = new List<string>();
        private List<string> outputHorElements = new List<string>();

        public comp_SelectQuadriAlignment(): base(strComp.AlignmentSelector, strComp.AlignmentSelector, strComp.AlignmentSelector_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Features) { }
        public override GH_Exposure Exposure { get => GH_Exposure.secondary; }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.Features, strParam.Features_short, strParam.Features_desc, GH_ParamAccess.item);
            // Optional because of the default 0.001; the value is handed to the alignment without
            // unit conversion, so it is read in meters whatever the document units are.
            pManager.AddNumberParameter("Arrow height", "AH", "Precision input for the Line String given in meters.", GH_ParamAccess.item, 0.001);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter(strParam.Point, strParam.Point_short, strParam.Point_desc, GH_ParamAccess.list);
            pManager.AddNumberParameter(strParam.Chainage, strParam.Chainage_short, strParam.Chainage_desc, GH_ParamAccess.list);
            // Carries KeyValuePair<double, Point3d> items (chainage, point) through a generic
            // parameter.
            pManager.AddGenericParameter(strParam.ChainagePointList, strParam.ChainagePointList_short, strParam.ChainagePointList_desc, GH_ParamAccess.list);
            // Field order in the description matches QuadriHorizontalElement.ToString, so the text
            // can be split on ';' by position.
            pManager.AddTextParameter("Horizontal Elements", "HE", "The horizontal elements of the alignment.\nFormat: 'HorizontalElementType;FromRadius;ToRadius;FromStation;ToStation;Param;StartX;EndX;StartY;EndY'", GH_ParamAccess.list);
            pManager.AddTextParameter("Vertical Elements", "VE", "The vertical elements of the alignment.\nFormat: 'VerticalElementType;Convex(true/false);Constant;\nStartStation;EndStation;StartElevation;EndElevation;StartGradient'", GH_ParamAccess.list);
            pManager.AddTextParameter("Vertical Intersection Elements", "VIP", "Vertical Intersection Elements.\nFormat: 'ElementsNo;Station;Height;Radius'", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Reset lists
            inputFeatureList.Clear();
            outputVertElements.Clear();
            outputVertPIElements.Clear();
            outputHorElements.Clear();
            bool geometryCheckWarningIssued = false;
            outputPointList = new List<Point3d>();
            outputGeomList = new List<KeyValuePair<double, Point3d>>();
            outputVGeomList = new List<KeyValuePair<double, Point2d>>();
            outputHGeomList = new List<KeyValuePair<double, Point2d>>();
            outputChainageList = new List<double>();

            // Read once per solve; every conversion in this run uses the same unit system.
            UnitSystem currentUnitSystem = UnitConverter.GetCurrentUnitSystem();

            // Get Input
            if (!DA.GetData(0, ref inputObject))
            {
                // Without an input, the outputs are left unset and the solve ends.
                return;
            }

            // The null-conditional check makes a null wrapper fall through to the return, just
            // like a value that is not a QuadriFeature.
            if (!(inputObject?.Value is QuadriFeature quadriFeat))
            {
                return;
            }
            // Resetting matters because the field would otherwise hold the last run's value if no
            // data arrives.
            if (!DA.GetData(1, ref chordheight))
            {
                chordheight = 0.001;
            }
            // Features of any other type give no output and no message.
            if (quadriFeat.QuadriType != QuadriType.ALIGNMENT)
            {
                return;
            }
            Alignment quadriAlignTask = quadriFeat.NTCAlignmentTask;


            // Starts empty so that the point loop below does nothing when the chord height is not
            // positive or the geometry call throws.
            List<KeyValuePair<double, Vianova.Novapoint.Service.Point>> GeometryList = new List<KeyValuePair<double, Vianova.Novapoint.Service.Point>>();

            // Get List of points and Get Horizontal/Vertical Alignment Elements
            // Get geometry list
            if (chordheight > 0)
            {
                // Reached only for a chord height above zero; 0 or a negative value skips both
                // geometry and element listing, so all six outputs come out as empty lists.
                try
                {
                    // Each returned pair holds a chainage key and a point value, both in meters.
                    GeometryList = quadriAlignTask.GetFullGeometry(Alignment.CalcOption.Precision, chordheight);
                }
                catch (Exception exc)
                {
                    // Reports the failure, including the stack trace, without stopping;
                    // GeometryList stays empty, but the element lists below are still read and
                    // output.
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to get full geometry from alignment: '" + quadriAlignTask.Name + "'.\nQuadri exception message: " + exc.Message + "\n" + exc.StackTrace + "\n");
                }

                // Read after the geometry call, whether or not it succeeded.
                List<Vianova.Novapoint.Service.HorizontalAlignmentElement> horizontalElements = quadriAlignTask.HorizontalAlignmentElementList;
                List<Vianova.Novapoint.Service.VerticalAlignmentElement> verticalElements = quadriAlignTask.VerticalAlignmentElementList;
                List<Vianova.Novapoint.Service.VerticalAlignmentPIElement> verticalPIElements = quadriAlignTask.VerticalAlignmentPIElementList;

                foreach (Vianova.Novapoint.Service.HorizontalAlignmentElement horElem in horizontalElements)
                {
                    // The wrapper scales the element's stored values, formats them, and then
                    // scales them back, so the element holds meter values again afterwards.
                    QuadriHorizontalElement quadriHorizontalElement = new QuadriHorizontalElement(horElem);
                    quadriHorizontalElement.ConvertElementFromMeter(currentUnitSystem);
                    outputHorElements.Add(quadriHorizontalElement.ToString());
                    quadriHorizontalElement.ConvertElementToMeter(currentUnitSystem);
                }

                foreach (Vianova.Novapoint.Service.VerticalAlignmentElement verElem in verticalElements)
                {
                    QuadriVerticalElement quadriVerticalElement = new QuadriVerticalElement(verElem);
                    quadriVerticalElement.ConvertElementFromMeter(currentUnitSystem);
                    outputVertElements.Add(quadriVerticalElement.ToString());
                    quadriVerticalElement.ConvertElementToMeter(currentUnitSystem);
                }

                foreach (Vianova.Novapoint.Service.VerticalAlignmentPIElement verPIElem in verticalPIElements)
                {
                    QuadriVerticalPIElement quadriVerticalPIElement = new QuadriVerticalPIElement(verPIElem);
                    quadriVerticalPIElement.ConvertElementFromMeter(currentUnitSystem);
                    outputVertPIElements.Add(quadriVerticalPIElement.ToString());
                    quadriVerticalPIElement.ConvertElementToMeter(currentUnitSystem);
                }
            }
			

            // Converts each valid sample to document units and appends it to all three point
            // outputs in step.
            foreach (KeyValuePair<double, Point> kvp in GeometryList)
            {
                // Check valid geometry
                double z = kvp.Value.Z;
                // Samples with Z below -900000 are dropped from every output, so the three point
                // outputs can be shorter than GeometryList.
                if (z < -900000)
                {
                    // The flag limits the warning to one per solve, however many samples are
                    // dropped.
                    if (!geometryCheckWarningIssued)
                    {
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Warning: One or more coordinates have insufficient information.");
                        geometryCheckWarningIssued = true;
                    }
                    continue;
                }

                // The point and its chainage use the same unit system, keeping the pairs
                // consistent.
                Point3d point3DIter = UnitConverter.ConvertPointFromMeter(kvp.Value, currentUnitSystem);
                double chainage = UnitConverter.ScaleNumberFromMeter(kvp.Key, currentUnitSystem);

                outputPointList.Add(point3DIter);
                outputChainageList.Add(chainage);
                outputGeomList.Add(new KeyValuePair<double, Point3d>(chainage, point3DIter));
            }

            // Output indices follow the registration order in RegisterOutputParams; reordering
            // either side shifts data into the wrong outputs.
            DA.SetDataList(0, outputPointList);
            DA.SetDataList(1, outputChainageList);
            DA.SetDataList(2, outputGeomList);
            DA.SetDataList(3, outputHorElements);
            DA.SetDataList(4, outputVertElements);
            DA.SetDataList(5, outputVertPIElements);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Quadri_Alignment_Selector2_24x24;

        /// <summary>
        /// Grasshopper identifies saved instances by this GUID, so changing it detaches the
        /// component from existing definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("db33a38b-3235-4ea0-ad89-ca84a23d7fba");

        /// <summary>
        /// Wraps one horizontal element so it can be scaled between meters and document units and
        /// rendered as a text line; it writes directly to the wrapped element's properties.
        /// </summary>
        private class QuadriHorizontalElement
        {
            private Vianova.Novapoint.Service.HorizontalAlignmentElement horizontalElement;

            public QuadriHorizontalElement(Vianova.Novapoint.Service.HorizontalAlignmentElement inputHorizontalElement)
            {
                horizontalElement = inputHorizontalElement;
            }
            /// <summary>
            /// Rounds each numeric field to three decimals with Math.Round, for example 12.34567
            /// becomes 12.346; number text follows the current culture's formatting.
            /// </summary>
            public override string ToString()
            {
                return horizontalElement.HorizontalElementType.ToString() + ";"
                    + Math.Round(horizontalElement.FromRadius, 3).ToString() + ";"
                    + Math.Round(horizontalElement.ToRadius, 3).ToString() + ";"
                    + Math.Round(horizontalElement.FromStation, 3).ToString() + ";"
                    + Math.Round(horizontalElement.ToStation, 3).ToString() + ";"
                    + Math.Round(horizontalElement.Param, 3).ToString() + ";"
                    + Math.Round(horizontalElement.StartX, 3).ToString() + ";"
                    + Math.Round(horizontalElement.EndX, 3).ToString() + ";"
                    + Math.Round(horizontalElement.StartY, 3).ToString() + ";"
                    + Math.Round(horizontalElement.EndY, 3).ToString();
            }
            /// <summary>
            /// Inverse of ConvertElementFromMeter over the same eight fields; Param is never scaled
            /// in either direction, so it is printed as stored.
            /// </summary>
            public void ConvertElementToMeter(UnitSystem inputSystem)
            {
                horizontalElement.FromRadius = UnitConverter.ScaleNumberToMeter(horizontalElement.FromRadius, inputSystem);
                horizontalElement.ToRadius = UnitConverter.ScaleNumberToMeter(horizontalElement.ToRadius, inputSystem);
                horizontalElement.FromStation = UnitConverter.ScaleNumberToMeter(horizontalElement.FromStation, inputSystem);
                horizontalElement.ToStation = UnitConverter.ScaleNumberToMeter(horizontalElement.ToStation, inputSystem);
                horizontalElement.StartX = UnitConverter.ScaleNumberToMeter(horizontalElement.StartX, inputSystem);
                horizontalElement.EndX = UnitConverter.ScaleNumberToMeter(horizontalElement.EndX, inputSystem);
                horizontalElement.StartY = UnitConverter.ScaleNumberToMeter(horizontalElement.StartY, inputSystem);
                horizontalElement.EndY = UnitConverter.ScaleNumberToMeter(horizontalElement.EndY, inputSystem);
            }
            /// <summary>
            /// Scales radii, stations and start and end coordinates into the given unit system
            /// before ToString is called.
            /// </summary>
            public void ConvertElementFromMeter(UnitSystem inputSystem)
            {
                horizontalElement.FromRadius = UnitConverter.ScaleNumberFromMeter(horizontalElement.FromRadius, inputSystem);
                horizontalElement.ToRadius = UnitConverter.ScaleNumberFromMeter(horizontalElement.ToRadius, inputSystem);
                horizontalElement.FromStation = UnitConverter.ScaleNumberFromMeter(horizontalElement.FromStation, inputSystem);
                horizontalElement.ToStation = UnitConverter.ScaleNumberFromMeter(horizontalElement.ToStation, inputSystem);
                horizontalElement.StartX = UnitConverter.ScaleNumberFromMeter(horizontalElement.StartX, inputSystem);
                horizontalElement.EndX = UnitConverter.ScaleNumberFromMeter(horizontalElement.EndX, inputSystem);
                horizontalElement.StartY = UnitConverter.ScaleNumberFromMeter(horizontalElement.StartY, inputSystem);
                horizontalElement.EndY = UnitConverter.ScaleNumberFromMeter(horizontalElement.EndY, inputSystem);
            }
        }
        /// <summary>
        /// Same wrap, scale and format pattern as the horizontal wrapper, applied to a vertical
        /// alignment element.
        /// </summary>
        private class QuadriVerticalElement
        {
            private Vianova.Novapoint.Service.VerticalAlignmentElement verticalElement;

            public QuadriVerticalElement(Vianova.Novapoint.Service.VerticalAlignmentElement inputVerticalElement)
            {
                verticalElement = inputVerticalElement;
            }
            /// <summary>
            /// Convex and Constant are printed unrounded; stations, elevations and the gradient are
            /// rounded to three decimals.
            /// </summary>
            public override string ToString()
            {
                return verticalElement.VerticalElementType.ToString() + ";"
                    + verticalElement.Convex.ToString() + ";"
                    + verticalElement.Constant.ToString() + ";"
                    + Math.Round(verticalElement.StartStation, 3).ToString() + ";"
                    + Math.Round(verticalElement.EndStation, 3).ToString() + ";"
                    + Math.Round(verticalElement.StartElevation, 3).ToString() + ";"
                    + Math.Round(verticalElement.EndElevation, 3).ToString() + ";"
                    + Math.Round(verticalElement.StartGradient, 3).ToString();
            }
            /// <summary>
            /// Only stations and elevations are scaled; StartGradient and Constant are left
            /// unchanged in both directions.
            /// </summary>
            public void ConvertElementToMeter(UnitSystem inputSystem)
            {
                verticalElement.StartStation = UnitConverter.ScaleNumberToMeter(verticalElement.StartStation, inputSystem);
                verticalElement.EndStation = UnitConverter.ScaleNumberToMeter(verticalElement.EndStation, inputSystem);
                verticalElement.StartElevation = UnitConverter.ScaleNumberToMeter(verticalElement.StartElevation, inputSystem);
                verticalElement.EndElevation = UnitConverter.ScaleNumberToMeter(verticalElement.EndElevation, inputSystem);
            }
            public void ConvertElementFromMeter(UnitSystem inputSystem)
            {
                verticalElement.StartStation = UnitConverter.ScaleNumberFromMeter(verticalElement.StartStation, inputSystem);
                verticalElement.EndStation = UnitConverter.ScaleNumberFromMeter(verticalElement.EndStation, inputSystem);
                verticalElement.StartElevation = UnitConverter.ScaleNumberFromMeter(verticalElement.StartElevation, inputSystem);
                verticalElement.EndElevation = UnitConverter.ScaleNumberFromMeter(verticalElement.EndElevation, inputSystem);
            }
        }
        /// <summary>
        /// Wraps a vertical intersection (PI) element for scaling and text output.
        /// </summary>
        private class QuadriVerticalPIElement
        {
            private Vianova.Novapoint.Service.VerticalAlignmentPIElement verticalPIElement;
            public QuadriVerticalPIElement(Vianova.Novapoint.Service.VerticalAlignmentPIElement inputVerticalPIElement)
            {
                verticalPIElement = inputVerticalPIElement;
            }
            /// <summary>
            /// ElementsNo is printed as is; station, height and radius are rounded to three
            /// decimals.
            /// </summary>
            public override string ToString()
            {
                return verticalPIElement.ElementsNo.ToString() + ";"
                    + Math.Round(verticalPIElement.Station, 3).ToString() + ";"
                    + Math.Round(verticalPIElement.Height, 3).ToString() + ";"
                    + Math.Round(verticalPIElement.Radius, 3).ToString();
            }
            /// <summary>
            /// Scales station, height and radius back to meters, mirroring ConvertElementFromMeter.
            /// </summary>
            public void ConvertElementToMeter(UnitSystem inputSystem)
            {
                verticalPIElement.Station = UnitConverter.ScaleNumberToMeter(verticalPIElement.Station, inputSystem);
                verticalPIElement.Height = UnitConverter.ScaleNumberToMeter(verticalPIElement.Height, inputSystem);
                verticalPIElement.Radius = UnitConverter.ScaleNumberToMeter(verticalPIElement.Radius, inputSystem);
            }
            public void ConvertElementFromMeter(UnitSystem inputSystem)
            {
                verticalPIElement.Station = UnitConverter.ScaleNumberFromMeter(verticalPIElement.Station, inputSystem);
                verticalPIElement.Height = UnitConverter.ScaleNumberFromMeter(verticalPIElement.Height, inputSystem);
                verticalPIElement.Radius = UnitConverter.ScaleNumberFromMeter(verticalPIElement.Radius, inputSystem);
            }
        }
    }
}
