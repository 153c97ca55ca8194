/*
 * Returns one point and its tangent at a single chainage along an alignment given as
 * chainage-to-point pairs. The point can be moved off the line by a length and angle, measured
 * either in the plane perpendicular to the tangent or against global vertical. SolveInstance reads
 * five inputs and stops quietly if any is missing. It then checks that the chainage lies within
 * the range of the keys. A zero offset length uses AlignmentQuery.HandleInputChainage, and any
 * other length uses HandleInputChainageWithOffset; the returned tuple goes to the point and
 * tangent outputs.
 */
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadri_Grasshopper_Connector
{
    public class compFunc_ChainageQuery : GH_Component
    {
        private AlignmentQuery AlignmentQuery;

        private double inputChainageValue;
        private double inputOffSetAngle;
        private double inputOffsetLength;
        private bool inputBooleanPerpendicular;

        /// <summary>
        /// Reused across solves and cleared at the start of each SolveInstance, so only the current
        /// input pairs are present.
        /// </summary>
        List<KeyValuePair<double, Point3d>> inputAlignmentGeometry = new List<KeyValuePair<double, Point3d>>();

        public compFunc_ChainageQuery() : base(strComp.ChainageQuery, strComp.ChainageQuery, strComp.ChainageQuery_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Utilities) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter(strParam.ChainagePointList, strParam.ChainagePointList_short, strParam.ChainagePointList_desc, GH_ParamAccess.list);
            pManager.AddNumberParameter(strParam.Chainage, strParam.Chainage_short, strParam.Chainage_desc, GH_ParamAccess.item);
            pManager.AddNumberParameter("Offset Angle", "OA", "Offset the query point at an angle with respect to global XY plane.", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Offset Length", "OL", "Offset the point at given distance from the input Line String.", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("Perpendicular", "P", "Set 'true' if point is to be offset along a plane perpendicular to the line tangent. Set 'false' to offset globally vertical.", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddPointParameter(strParam.Point, strParam.Point_short, strParam.Point_desc, GH_ParamAccess.item);
            pManager.AddVectorParameter(strParam.Tangent, strParam.Tangent_short, strParam.Tangent_desc, GH_ParamAccess.item);
        }
        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        /// <summary>
        /// Returns false only when the chainage is strictly above every key or strictly below every
        /// key, so values equal to the first or last key pass. With keys 0, 50 and 100, a chainage
        /// of 100 passes and 100.1 fails. Because every key is compared, the result does not depend
        /// on the order of the pairs.
        /// </summary>
        private bool CheckInputChainage(double inputChainage, List<KeyValuePair<double, Point3d>> inputGeometry) {
            if (inputGeometry.TrueForAll(pair => inputChainage > pair.Key) || inputGeometry.TrueForAll(pair => inputChainage < pair.Key)) {
                return false;
            }
            return true;
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            inputAlignmentGeometry.Clear();
            if (!DA.GetDataList(0, inputAlignmentGeometry)) { return; }

            if (!DA.GetData(1, ref inputChainageValue)) { return; }

            if (!DA.GetData(2, ref inputOffSetAngle)) { return; }

            if (!DA.GetData(3, ref inputOffsetLength)) { return; }

            if (!DA.GetData(4, ref inputBooleanPerpendicular)) { return; }

            // A new AlignmentQuery on each solve, so no query state carries over between runs.
            AlignmentQuery = new AlignmentQuery();

            TaskConnectionManager.VersionNumberCheckFlag(false);

            if (!CheckInputChainage(inputChainageValue, inputAlignmentGeometry)) {
                // The message shows the first and last pairs' keys as the bounds, which match the
                // check's range only when the pairs are sorted by chainage.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Input chainage must be higher than {inputAlignmentGeometry[0].Key.ToString()} and lower than {inputAlignmentGeometry[inputAlignmentGeometry.Count-1].Key.ToString()}.");
                return;
            }

            Tuple<Point3d, Vector3d> geometryTuple;

            // An exact comparison with zero: any other length, negative ones included, takes the
            // offset path. At zero, the angle and the Perpendicular flag have no effect.
            if (inputOffsetLength == 0) {
                geometryTuple = AlignmentQuery.HandleInputChainage(inputAlignmentGeometry, inputChainageValue);
            } else {
                geometryTuple = AlignmentQuery.HandleInputChainageWithOffset(inputAlignmentGeometry, inputChainageValue, inputOffsetLength, inputOffSetAngle, inputBooleanPerpendicular);
            }

            // Item1 holds the point and Item2 the tangent, written to the outputs in the order
            // they were registered.
            DA.SetData(0, geometryTuple.Item1);
            DA.SetData(1, geometryTuple.Item2);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Quadri_Chainage_Query_24x24;

        public override Guid ComponentGuid => new Guid("db65a146-fec6-4287-b5f8-27ab43d98a37");
    }
}
