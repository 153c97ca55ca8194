/*
 * Checks the solid and tube extrusion components. A profile of points or a circle lying in a
 * global plane is moved into XY and swept along a path, with coordinates converted from model
 * units to meters. Invalid rings, paths that are too short, and rings outside the global planes
 * each give one error and no output. The helpers feed inputs by index, and Solid unwraps a
 * QuadriExtrusion output into its NDAPI geometry after checking that the NAME property came
 * through.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Vianova.Novapoint.Service.Geometry;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    public class ExtrusionTests
    {
        /// <summary>
        /// In the millimetre model this path exports as 0,0,0 0,0,3 1,0,3: up 3 m, then 1 m along
        /// X.
        /// </summary>
        private static readonly Point3d[] Path = { new Point3d(0, 0, 0), new Point3d(0, 0, 3000), new Point3d(1000, 0, 3000) };

        /// <summary>
        /// The solid takes its outer ring at input 0, path at 1 and properties at 2; the tube
        /// shifts path and properties by one to make room for its inner ring.
        /// </summary>
        private static comp_ConstructNDAPI_ExtrusionSolid Extrusion(object[] outer, params Point3d[] path)
        {
            var extrusion = new comp_ConstructNDAPI_ExtrusionSolid();
            TestHost.Feed(extrusion, 0, outer);
            TestHost.Feed(extrusion, 1, path);
            TestHost.Feed(extrusion, 2, TestHost.Properties("NAME", "Pipe"));
            return extrusion;
        }

        private static comp_ConstructNDAPI_ExtrusionTube Hollow(object[] outer, object[] inner, params Point3d[] path)
        {
            var hollow = new comp_ConstructNDAPI_ExtrusionTube();
            TestHost.Feed(hollow, 0, outer);
            TestHost.Feed(hollow, 1, inner);
            TestHost.Feed(hollow, 2, path);
            TestHost.Feed(hollow, 3, TestHost.Properties("NAME", "Pipe"));
            return hollow;
        }

        private static Circle CircleAt(double x, double y, double z, Vector3d normal, double radius)
        {
            return new Circle(new Plane(new Point3d(x, y, z), normal), radius);
        }

        private static NDAPI_ExtrusionSolid Solid(object quadriExtrusion)
        {
            var feature = ((QuadriExtrusion)quadriExtrusion).GetFeature();
            Assert.Contains(new KeyValuePair<string, string>("NAME", "Pipe"), feature.Attributes);
            return (NDAPI_ExtrusionSolid)feature.Geometry;
        }

        /// <summary>
        /// Values are rounded to 9 decimals so that floating error from unit scaling does not break
        /// exact equality.
        /// </summary>
        private static void AssertCircle(double x, double y, double z, double radius, Geometry ring)
        {
            var circle = Assert.IsType<NDAPI_Circle>(ring);
            Assert.Equal(new[] { x, y, z, radius }, new[] { circle.X, circle.Y, circle.Z, circle.Radius }.Select(v => System.Math.Round(v, 9)));
        }

        [Fact]
        public void ExtrusionsSweepAPointOrCircleProfileMovedIntoXyAlongThePath()
        {
            TestHost.OpenModel(UnitSystem.Millimeters);
            // This profile lies in the XZ plane; moving it into XY turns its z into y, so
            // (1000,0,500) mm becomes 1,0.5,0.
            var points = Extrusion(new object[] { new Point3d(0, 0, 0), new Point3d(1000, 0, 0), new Point3d(1000, 0, 500) }, Path);
            // A circle with normal X lies in the YZ plane; moving it into XY maps y to x and z to
            // y, so centre (0,1000,2000) mm becomes (1,2,0) with radius 0.5.
            var circle = Extrusion(new object[] { CircleAt(0, 1000, 2000, new Vector3d(1, 0, 0), 500) }, Path);
            var square = new object[] { new Point3d(-500, -500, 0), new Point3d(500, -500, 0), new Point3d(500, 500, 0), new Point3d(-500, 500, 0) };
            // The tube uses a 1000 mm circle in XY as outer ring and a 1000 mm square as inner
            // ring, swept along the first path segment only.
            var hollow = Hollow(new object[] { CircleAt(0, 0, 0, new Vector3d(0, 0, 1), 1000) }, square, Path[0], Path[1]);
            TestHost.Solve(points, circle, hollow);

            var fromPoints = Solid(TestHost.Output(points).Single());
            Assert.Equal("0,0,0 0,0,3 1,0,3", TestHost.Xyz(fromPoints.ExtrusionCurve.Points));
            Assert.Equal("0,0,0 1,0,0 1,0.5,0", TestHost.Xyz(((NDAPI_LineString)fromPoints.Shells.Single().OuterRing).Points));
            var fromCircle = Solid(TestHost.Output(circle).Single());
            Assert.Equal("0,0,0 0,0,3 1,0,3", TestHost.Xyz(fromCircle.ExtrusionCurve.Points));
            AssertCircle(1, 2, 0, 0.5, fromCircle.Shells.Single().OuterRing);
            var tube = Solid(TestHost.Output(hollow).Single());
            Assert.Equal("0,0,0 0,0,3", TestHost.Xyz(tube.ExtrusionCurve.Points));
            AssertCircle(0, 0, 0, 1, tube.Shells.Single().OuterRing);
            // The inner square already lies in XY, so it is only scaled by 1/1000.
            Assert.Equal("-0.5,-0.5,0 0.5,-0.5,0 0.5,0.5,0 -0.5,0.5,0", TestHost.Xyz(((NDAPI_LineString)tube.Shells.Single().InnerRings.Single()).Points));
        }

        [Fact]
        public void ExtrusionsRefuseInvalidRingsShortPathsAndRingsOutsideTheGlobalPlanes()
        {
            TestHost.OpenModel();
            var triangle = new object[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0) };
            // A string is not a ring and is reported against the Outer Ring input name.
            var text = Extrusion(new object[] { "ring" }, Path);
            // A single path point gives too few vertices to sweep along.
            var onePoint = Extrusion(triangle, Path[0]);
            // These three points share no constant coordinate, so they span no global plane.
            var skew = Extrusion(new object[] { new Point3d(1, 1, 1), new Point3d(2, 1, 1), new Point3d(2, 2, 2) }, Path);
            // Two points are too few for an inner ring.
            var twoPoints = Hollow(triangle, new object[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0) }, Path);
            // A circle with normal (1,1,0) lies in a diagonal plane, not a global one.
            var skewCircle = Hollow(triangle, new object[] { CircleAt(0, 0, 0, new Vector3d(1, 1, 0), 1) }, Path);
            TestHost.Solve(text, onePoint, skew, twoPoints, skewCircle);

            const string notInPlane = "The inner ring and/or the outer ring is not defined in one of the global 2d planes.";
            Assert.Equal(new[] { "Invalid input: 'Outer Ring'" }, TestHost.Errors(text));
            Assert.Equal(new[] { "Insufficient number of vertices in input path." }, TestHost.Errors(onePoint));
            Assert.Equal(new[] { notInPlane }, TestHost.Errors(skew));
            Assert.Equal(new[] { "Invalid input: 'Inner Ring'" }, TestHost.Errors(twoPoints));
            Assert.Equal(new[] { notInPlane }, TestHost.Errors(skewCircle));
            // Every failing component leaves its output empty.
            Assert.All(new Grasshopper.Kernel.GH_Component[] { text, onePoint, skew, twoPoints, skewCircle }, c => Assert.Empty(TestHost.Output(c)));
        }
    }
}
