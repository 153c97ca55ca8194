/*
 * Checks the chainage query and chainage interval components against one three-vertex alignment.
 * Each test opens a model, feeds inputs by index through TestHost, solves, and then compares the
 * errors and outputs. Points and vectors are compared after rounding to nine decimals, so tiny
 * floating-point differences do not fail a test (for example 2/√5 reached by different
 * arithmetic). The expected numbers interpolate by the chainage keys between the vertices:
 * chainage 4 lies 0.4 of the way along the first segment, giving (4,0,2).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    public class ChainageTests
    {
        /// <summary>
        /// √5 appears because the first segment's direction (10,0,5) unitizes to (2,0,1)/√5.
        /// </summary>
        private static readonly double R5 = Math.Sqrt(5);

        // A sloped segment (chainage 0 to 10, rising 5), then a level one to the north (10 to 20).
        private static List<KeyValuePair<double, Point3d>> Alignment()
        {
            // The second vertex has chainage 10 although that segment is about 11.18 long. The
            // expected points therefore follow the keys, not the distance measured along the
            // points.
            return new List<KeyValuePair<double, Point3d>>
            {
                new KeyValuePair<double, Point3d>(0, new Point3d(0, 0, 0)),
                new KeyValuePair<double, Point3d>(10, new Point3d(10, 0, 5)),
                new KeyValuePair<double, Point3d>(20, new Point3d(10, 10, 5)),
            };
        }

        private static double[] Xyz(object pointOrVector)
        {
            // Accepts a Point3d or a Vector3d; anything else throws an InvalidCastException.
            // Adding 0.0 turns a rounded -0.0 into 0.0.
            var v = pointOrVector is Point3d p ? new Vector3d(p) : (Vector3d)pointOrVector;
            return new[] { v.X, v.Y, v.Z }.Select(c => Math.Round(c, 9) + 0.0).ToArray();
        }

        private static void AssertXyz(IEnumerable<double[]> expected, IEnumerable<object> actual)
        {
            // The expected values get the same rounding, so both sides compare at nine decimals,
            // element by element and in order.
            Assert.Equal(expected.Select(e => e.Select(c => Math.Round(c, 9) + 0.0).ToArray()), actual.Select(Xyz));
        }

        private static compFunc_ChainageQuery Query(params double[] chainages)
        {
            // Input 0 takes the alignment as chainage-to-point pairs and input 1 takes one
            // chainage per item; callers feed any further inputs.
            var query = new compFunc_ChainageQuery();
            TestHost.Feed(query, 0, Alignment());
            TestHost.Feed(query, 1, chainages.Cast<object>().ToArray());
            return query;
        }

        private static compFunc_ChainageSetByInterval Interval(double[] starts, double end, params double[] intervals)
        {
            // Inputs are 0 alignment, 1 start chainages, 2 end chainage and 3 intervals. Starts
            // and intervals pair up by position, as the refusal test shows.
            var interval = new compFunc_ChainageSetByInterval();
            TestHost.Feed(interval, 0, Alignment());
            TestHost.Feed(interval, 1, starts.Cast<object>().ToArray());
            TestHost.Feed(interval, 2, end);
            TestHost.Feed(interval, 3, intervals.Cast<object>().ToArray());
            return interval;
        }

        [Fact]
        public void ChainageQueryGivesThePointAndTangentAtEachChainage()
        {
            TestHost.OpenModel();
            // Chainage 15 lies halfway along the level segment: (10,0,5) + 0.5·(0,10,0) =
            // (10,5,5), with tangent (0,1,0).
            var query = Query(4, 15);
            TestHost.Solve(query);

            Assert.Empty(TestHost.Errors(query));
            AssertXyz(new[] { new[] { 4.0, 0, 2 }, new[] { 10.0, 5, 5 } }, TestHost.Output(query, 0));
            AssertXyz(new[] { new[] { 2 / R5, 0, 1 / R5 }, new[] { 0.0, 1, 0 } }, TestHost.Output(query, 1));
        }

        [Fact]
        public void ChainageQueryOffsetsSidewaysTurnedGloballyOrAboutTheTangent()
        {
            TestHost.OpenModel();
            var query = Query(4, 4, 4);
            // Input 2 holds angles in degrees, input 3 offset distances, and input 4 whether the
            // turn is about the tangent. Each item pairs with the chainage at its position.
            TestHost.Feed(query, 2, 0.0, 90.0, 90.0);
            TestHost.Feed(query, 3, 2.0, 2.0, 2.0);
            TestHost.Feed(query, 4, false, false, true);
            TestHost.Solve(query);

            Assert.Empty(TestHost.Errors(query));
            // Angle 0 offsets 2 to the right of travel: (4,0,2)+(0,-2,0). At 90° turned globally,
            // the offset points straight up to (4,0,4). Turned about the tangent, it stays square
            // to the slope, 2·(-1,0,2)/√5, giving (4-2/√5, 0, 2+4/√5).
            AssertXyz(new[] { new[] { 4.0, -2, 2 }, new[] { 4.0, 0, 4 }, new[] { 4 - 2 / R5, 0, 2 + 4 / R5 } }, TestHost.Output(query, 0));
            // Offsets move only the point; the tangent stays that of chainage 4.
            AssertXyz(Enumerable.Repeat(new[] { 2 / R5, 0, 1 / R5 }, 3), TestHost.Output(query, 1));
        }

        [Fact]
        public void ChainageIntervalGivesPointsFromStartToEndAtTheInterval()
        {
            TestHost.OpenModel();
            // End 15 with interval 5 from start 2 gives 2, 7 and 12, since 17 passes the end. End
            // 0 runs to the alignment's end at 20 and adds 17.
            var toFifteen = Interval(new[] { 2.0 }, 15, 5);
            var toTheEnd = Interval(new[] { 2.0 }, 0, 5);
            TestHost.Solve(toFifteen, toTheEnd);

            Assert.Empty(TestHost.Errors(toFifteen));
            Assert.Equal(new object[] { 2.0, 7.0, 12.0 }, TestHost.Output(toFifteen, 2));
            // Chainage 12 is 0.2 along the second segment: (10,0,5)+(0,2,0).
            AssertXyz(new[] { new[] { 2.0, 0, 1 }, new[] { 7.0, 0, 3.5 }, new[] { 10.0, 2, 5 } }, TestHost.Output(toFifteen, 0));
            AssertXyz(new[] { new[] { 2 / R5, 0, 1 / R5 }, new[] { 2 / R5, 0, 1 / R5 }, new[] { 0.0, 1, 0 } }, TestHost.Output(toFifteen, 1));
            Assert.Equal(new object[] { 2.0, 7.0, 12.0, 17.0 }, TestHost.Output(toTheEnd, 2));
            // Only the fourth point is checked: chainage 17 is 0.7 along the second segment,
            // giving (10,7,5).
            AssertXyz(new[] { new[] { 10.0, 7, 5 } }, TestHost.Output(toTheEnd, 0).Skip(3));
        }

        [Fact]
        public void ChainagesOutsideTheAlignmentAndTinyIntervalsAreRefused()
        {
            TestHost.OpenModel();
            var query = Query(-1, 25);
            // Starts -1 and 20 both lie outside the alignment. Start 2 pairs with interval 0.0005,
            // which is below the 0.001 minimum.
            var interval = Interval(new[] { -1.0, 20, 2 }, 0, 5, 5, 0.0005);
            TestHost.Solve(query, interval);

            const string outside = "Input chainage must be higher than 0 and lower than 20.";
            Assert.Equal(new[] { outside, outside }, TestHost.Errors(query));
            Assert.Equal(new[] { outside, outside, "Input chainage interval cannot be lower than 0.001." }, TestHost.Errors(interval));
            Assert.Empty(TestHost.Output(query));
            // With an error on every item, no output item is produced.
            Assert.Empty(TestHost.Output(interval));
        }
    }
}
