/*
 * Samples an alignment, given as a list of chainage-to-point pairs, at a fixed chainage step
 * between a start and an end value, and outputs the points, their tangents and the chainage values
 * used. SolveInstance reads all four inputs and stops quietly if any is missing. It then checks
 * the geometry, start and interval, and replaces a zero end with the alignment's last chainage.
 * The sampling itself is done by AlignmentQuery.SetChainageIntervalPoints, whose three result
 * lists are copied straight to the outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;

using Novapoint.Service;
using Rhino.Geometry;
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class compFunc_ChainageSetByInterval : GH_Component
    {
        AlignmentQuery AlignmentQuery;

        double inputChainageStart;
        double inputChainageEnd;
        double inputChainageInterval;

        /// <summary>
        /// Kept as a field and reused between solves, so it is cleared at the start of every
        /// SolveInstance to stop pairs from an earlier run from piling up.
        /// </summary>
        List<KeyValuePair<double, Point3d>> inputAlignmentGeometry = new List<KeyValuePair<double, Point3d>>();

        public compFunc_ChainageSetByInterval() : base(strComp.ChainageInterval, strComp.ChainageInterval, strComp.ChainageInterval_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Utilities) { }

        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter(strParam.ChainagePointList, strParam.ChainagePointList_short, strParam.ChainagePointList_desc, GH_ParamAccess.list);
            pManager.AddNumberParameter("Chainage start", "S", "Starting chainage value.", GH_ParamAccess.item);
            // The default of 0 acts as a flag meaning "run to the end of the alignment";
            // SolveInstance replaces it with the last pair's chainage.
            pManager.AddNumberParameter("Chainage end", "E", "Maximum chainage value. Last point in interval will not exceed this value.", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Chainage Interval", "I", "The value interval between each chainage.", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddPointParameter(strParam.Point, strParam.Point_short, strParam.Point_desc, GH_ParamAccess.list);
            pManager.AddVectorParameter(strParam.Tangent, strParam.Tangent_short, strParam.Tangent_desc, GH_ParamAccess.list);
            pManager.AddNumberParameter(strParam.Chainage, strParam.Chainage_short, strParam.Chainage_desc, GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            inputAlignmentGeometry.Clear();
            if (!DA.GetDataList(0, inputAlignmentGeometry)) { return; }

            if (!DA.GetData(1, ref inputChainageStart)) { return; }

            if (!DA.GetData(2, ref inputChainageEnd)) { return; }

            if (!DA.GetData(3, ref inputChainageInterval)) { return; }

            // A fresh AlignmentQuery is built on each solve, so the output lists read afterwards
            // come only from this run.
            AlignmentQuery = new AlignmentQuery();
            TaskConnectionManager.VersionNumberCheckFlag(false);

            if (inputAlignmentGeometry.Count <= 0) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input alignment geometry empty.");
                return;
            }

            // Uses the key of the last pair, not the largest key, with its fraction removed: a
            // last key of 1234.7 gives 1234.7 - 0.7 = 1234.
            if (inputChainageEnd == 0) {
                inputChainageEnd = inputAlignmentGeometry[inputAlignmentGeometry.Count - 1].Key - inputAlignmentGeometry[inputAlignmentGeometry.Count - 1].Key % 1;
            }
            
            // The start must be at least 0 and strictly below the last pair's chainage; a start
            // equal to that chainage is rejected.
            if(inputChainageStart < 0 || inputChainageStart >= inputAlignmentGeometry[inputAlignmentGeometry.Count - 1].Key) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input chainage must be higher than {inputAlignmentGeometry[0].Key.ToString()} and lower than {inputAlignmentGeometry[inputAlignmentGeometry.Count - 1].Key.ToString()}.");
                return;
            }
            
            // Rejects zero and negative steps as well as very small ones.
            if(inputChainageInterval < 0.001) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input chainage interval cannot be lower than 0.001.");
                return;
            }

            // Convert.ToInt32 rounds start and end to the nearest whole number, with halves going
            // to the even neighbour (10.5 becomes 10, 11.5 becomes 12), while the interval keeps
            // its fractional part.
            AlignmentQuery.SetChainageIntervalPoints(inputAlignmentGeometry, Convert.ToInt32(inputChainageStart), Convert.ToInt32(inputChainageEnd), inputChainageInterval);

            // Output indices follow the order in RegisterOutputParams: points, tangents,
            // chainages.
            DA.SetDataList(0, AlignmentQuery.outputPointList);
            DA.SetDataList(1, AlignmentQuery.outputTangentList);
            DA.SetDataList(2, AlignmentQuery.ChainageIntervals);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Quadri_Chainage_Interval_24x24;

        public override Guid ComponentGuid => new Guid("c32917b8-fce0-49dc-bf3c-df113469b115");
    }
}
