/*
 * Tests the plugin's rule classes directly, without Grasshopper solves. It covers feature
 * prioritisation by clipping mode and type, leaf task collection with folder paths, and chainage
 * queries along an alignment given as chainage and point pairs. It also checks the global plane of
 * extrusion rings and unit conversion to and from meters.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using Novapoint.Service.TaskConnector;
using Rhino;
using Rhino.Geometry;
using Vianova.Novapoint.Service.Geometry;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// OBJ_NAME reads like LINE-1; the id can be shared across types so that a line and a
        /// surface stand for one polygon.
        /// </summary>
        private static QuadriFeature Feature(int id, QuadriType type, Task.ClippingMode mode)
        {
            var feature = new Feature { Id = id };
            feature.Attributes.Add(new KeyValuePair<string, string>("OBJ_NAME", type + "-" + id));
            return new QuadriFeature(type, new GeneralDesignTask(), feature, new NDAPI_Point(0, 0, 0), mode);
        }

        [Fact]
        public void PrioritationTakesReferenceLinesThenPolygonSurfacesThenUnseenFeatures()
        {
            var refLine = Feature(1, QuadriType.LINE, Task.ClippingMode.ReferenceLink);
            var refSurface = Feature(2, QuadriType.SURFACE, Task.ClippingMode.ReferenceLink);
            var polygonSurface = Feature(3, QuadriType.SURFACE, Task.ClippingMode.PolygonOnlyPlan);
            var polygonSurfaceLine = Feature(3, QuadriType.LINE, Task.ClippingMode.PolygonOnlyPlan);
            var polygonLine = Feature(4, QuadriType.LINE, Task.ClippingMode.PolygonOnlyPlan);
            var seenNoClipping = Feature(1, QuadriType.LINE, Task.ClippingMode.NoClipping);
            var noClipping = Feature(5, QuadriType.POINT, Task.ClippingMode.NoClipping);
            // The input is in reverse order of the expected priority.
            var input = new List<CalcBasisObject> { noClipping, seenNoClipping, polygonLine, polygonSurfaceLine, polygonSurface, refSurface, refLine };

            var output = new NTCFeaturePrioritation(input).FinalOutputFeatures;

            // RefSurface is dropped, so is the line of polygon 3 since that polygon has a surface,
            // and so is seenNoClipping since id 1 was already output by refLine.
            Assert.Equal(new CalcBasisObject[] { refLine, polygonSurface, polygonLine, noClipping }, output);

            // Two lines of one polygon without a surface come out once each.
            var secondPolygonLine = Feature(4, QuadriType.LINE, Task.ClippingMode.PolygonOnlyPlan);
            output = new NTCFeaturePrioritation(new List<CalcBasisObject> { polygonLine, secondPolygonLine }).FinalOutputFeatures;
            // Two lines with id 4 and no surface are both kept, in input order.
            Assert.Equal(new CalcBasisObject[] { polygonLine, secondPolygonLine }, output);
        }

        [Fact]
        public void LeafTasksAreTheTaggedTasksWithoutChildrenWithTheirPaths()
        {
            TestHost.OpenModel();
            var root = QuadriModel.GeneralDesignTasks;
            var a = TestHost.AddDesignTask("A", root);
            var folder = TestHost.AddDesignTask("B", root, tagged: false);
            var c = TestHost.AddDesignTask("C", folder);
            TestHost.AddDesignTask("D", folder, tagged: false);
            var parent = TestHost.AddDesignTask("E", root);
            var f = TestHost.AddDesignTask("F", parent);

            // Leaves are keyed by task GUID string; each value pairs the folder path with the
            // task.
            var leaves = new Dictionary<string, KeyValuePair<string, Task>>();
            string path = "";
            // The path is passed by ref and comes back as an empty string, so the walk restores it
            // after each descent.
            Calculation.GetLeafTasks(root, ref leaves, ref path);

            var found = leaves.Values.ToDictionary(v => v.Value.Name, v => v.Key);
            // A sits directly under root with an empty path; C under untagged B gets B/; F under
            // tagged E gets E/, while E itself is no leaf because it has a child, and untagged D
            // is left out.
            Assert.Equal(new Dictionary<string, string> { { "A", "" }, { "C", "B/" }, { "F", "E/" } }, found);
            // Keys come in the order A, C, F, matching depth-first traversal in the order the
            // tasks were added.
            Assert.Equal(new[] { a.GUID, c.GUID, f.GUID }.Select(g => g.ToString()), leaves.Keys);
            Assert.Equal("", path);
        }

        /// <summary>
        /// Takes flat groups of four values: chainage, x, y, z.
        /// </summary>
        private static List<KeyValuePair<double, Point3d>> Alignment(params double[] chainageXyz)
        {
            var geometry = new List<KeyValuePair<double, Point3d>>();
            for (int i = 0; i < chainageXyz.Length; i += 4)
            {
                geometry.Add(new KeyValuePair<double, Point3d>(chainageXyz[i], new Point3d(chainageXyz[i + 1], chainageXyz[i + 2], chainageXyz[i + 3])));
            }
            return geometry;
        }

        private static void AssertClose(double x, double y, double z, Point3d actual)
        {
            Assert.Equal(x, actual.X, 6);
            Assert.Equal(y, actual.Y, 6);
            Assert.Equal(z, actual.Z, 6);
        }

        private static void AssertClose(double x, double y, double z, Vector3d actual)
        {
            AssertClose(x, y, z, new Point3d(actual.X, actual.Y, actual.Z));
        }

        [Fact]
        public void ChainageQueryInterpolatesByHorizontalLengthWithTangents()
        {
            // A sloped first segment, then a bend of 90 degrees at chainage 10.
            var geometry = Alignment(0, 0, 0, 0, 10, 10, 0, 5, 20, 10, 10, 5);
            var query = new AlignmentQuery();

            // Chainage 4 is 0.4 of the first segment, giving (4,0,2).
            var onSlope = query.HandleInputChainage(geometry, 4);
            AssertClose(4, 0, 2, onSlope.Item1);

            var atStart = query.HandleInputChainage(geometry, 0);
            AssertClose(0, 0, 0, atStart.Item1);
            // The start tangent is the first segment direction (10,0,5) normalised, that is
            // (2,0,1)/sqrt 5.
            AssertClose(2 / System.Math.Sqrt(5), 0, 1 / System.Math.Sqrt(5), atStart.Item2);

            var atEnd = query.HandleInputChainage(geometry, 20);
            AssertClose(10, 10, 5, atEnd.Item1);
            // The end tangent is the last segment direction (0,10,0) normalised.
            AssertClose(0, 1, 0, atEnd.Item2);

            var atBend = query.HandleInputChainage(geometry, 10);
            AssertClose(10, 0, 5, atBend.Item1);
            // At the bend the tangent is half the sum of the two unit directions,
            // (2/sqrt5,0,1/sqrt5) and (0,1,0), without renormalising.
            AssertClose(1 / System.Math.Sqrt(5), 0.5, 0.5 / System.Math.Sqrt(5), atBend.Item2);

            // Before the first chainage, as past the last, nothing is found.
            var before = query.HandleInputChainage(Alignment(5, 0, 0, 0, 15, 10, 0, 0), 2);
            AssertClose(0, 0, 0, before.Item1);
            AssertClose(0, 0, 0, before.Item2);
        }

        [Fact]
        public void ChainageQueryOffsetsSidewaysAndRotatesAboutTheTangent()
        {
            var geometry = Alignment(0, 0, 0, 0, 10, 10, 0, 0);
            var query = new AlignmentQuery();

            // Offset 2 at 0 degrees lands at -y beside a +x tangent; rotating by 90 degrees about
            // the tangent moves it to +z.
            AssertClose(5, -2, 0, query.HandleInputChainageWithOffset(geometry, 5, 2, 0, false).Item1);
            AssertClose(5, 0, 2, query.HandleInputChainageWithOffset(geometry, 5, 2, 90, false).Item1);

            // A list of chainages gives a point and a tangent for each.
            query.HandleInputChainageWithOffset(geometry, new List<double> { 2, 8 }, 2, 0, false);
            Assert.Equal(new double[] { 2, 8 }, query.outputPointList.Select(p => p.X));
            Assert.Equal(2, query.outputTangentList.Count);
        }

        [Fact]
        public void ChainageIntervalsStayWithinTheAlignment()
        {
            var geometry = Alignment(5, 5, 0, 0, 25, 25, 0, 0);
            var query = new AlignmentQuery();

            // The requested range 0 to 100 in steps of 10 is clipped to the alignment's 5 to 25,
            // giving 5, 15 and 25; point x equals chainage because the line runs along x from
            // (5,0,0).
            query.SetChainageIntervalPoints(geometry, 0, 100, 10);

            Assert.Equal(new double[] { 5, 15, 25 }, query.ChainageIntervals);
            Assert.Equal(new double[] { 5, 15, 25 }, query.outputPointList.Select(p => p.X));
        }

        [Fact]
        public void ExtrudeRingLiesInTheGlobalPlaneItsPointsOrCircleSpan()
        {
            Coord PlaneOf(params object[] ring) => new ExtrudeRing(ring.ToList(), UnitSystem.Meters).GlobalPlane.PlaneCoord;
            GH_Point P(double x, double y, double z) => new GH_Point(new Point3d(x, y, z));

            // Points with all x equal give YZ, with all y equal give XZ, with all z equal give XY,
            // and with none constant give INVALID.
            Assert.Equal(Coord.YZ, PlaneOf(P(0, 0, 0), P(0, 1, 0), P(0, 1, 1)));
            Assert.Equal(Coord.XZ, PlaneOf(P(0, 0, 0), P(1, 0, 0), P(1, 0, 1)));
            Assert.Equal(Coord.XY, PlaneOf(P(0, 0, 0), P(1, 0, 0), P(1, 1, 0)));
            Assert.Equal(Coord.INVALID, PlaneOf(P(1, 1, 1), P(2, 1, 1), P(2, 2, 2)));
            // A circle's plane comes from its normal: normal Y means XZ, normal X means YZ.
            Assert.Equal(Coord.XZ, PlaneOf(new GH_Circle(new Circle(new Plane(new Point3d(0, 0, 0), new Vector3d(0, 1, 0)), 1))));
            Assert.Equal(Coord.YZ, PlaneOf(new GH_Circle(new Circle(new Plane(new Point3d(0, 0, 0), new Vector3d(1, 0, 0)), 1))));
            // Two points are too few to form a ring.
            Assert.Equal(RingType.INVALID, new ExtrudeRing(new List<object> { P(0, 0, 0), P(1, 0, 0) }, UnitSystem.Meters).RingType);
        }

        [Fact]
        public void UnitConverterUsesTheTrueFactorsOfTheDocumentUnits()
        {
            // Millimetres divide by 1000 on the way to meters.
            var meters = UnitConverter.ConvertPointToMeter(new Point3d(1000, 2000, 3000), UnitSystem.Millimeters);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { meters.X, meters.Y, meters.Z });
            AssertClose(100, 200, 300, UnitConverter.ConvertPointFromMeter(new NDAPI_Point(1, 2, 3), UnitSystem.Centimeters));
            // One meter is 1/0.3048 feet, about 3.2808399.
            Assert.Equal(3.280839895, UnitConverter.ScaleNumberFromMeter(1, UnitSystem.Feet), 6);
            Assert.Equal(0.0254, UnitConverter.ScaleNumberToMeter(1, UnitSystem.Inches), 9);
            // 0.0025 km is 2.5 m.
            Assert.Equal(2.5, UnitConverter.ScaleNumberToMeter(0.0025, UnitSystem.Kilometers), 9);
            // GetCurrentUnitSystem reads the active document's unit system, which is then set back
            // to meters.
            RhinoDoc.ActiveDoc.ModelUnitSystem = UnitSystem.Feet;
            Assert.Equal(UnitSystem.Feet, UnitConverter.GetCurrentUnitSystem());
            RhinoDoc.ActiveDoc.ModelUnitSystem = UnitSystem.Meters;
        }
    }
}
