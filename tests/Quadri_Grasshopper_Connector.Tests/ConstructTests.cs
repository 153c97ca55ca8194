/*
 * Tests the construct components that turn Rhino geometry into Quadri objects: point, line string,
 * multipoint, TIN surface, bounded solid and texture. It also tests the export-properties
 * component, whose name/value pairs are attached to each object. Most tests open a model in
 * millimeters, so each expected coordinate is the input divided by 1000, in meters. Geometry is
 * read back through QuadriObjectCommon.GetFeature and compared as text through TestHost.Xyz.
 * Refused input is checked through the component's error or warning messages, together with an
 * empty output.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Rhino;
using Rhino.Geometry;
using Vianova.Novapoint.Service.Geometry;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    public class ConstructTests
    {
        /// <summary>
        /// The attribute each constructed object is expected to carry when NAME is fed as Kerb.
        /// </summary>
        private static readonly KeyValuePair<string, string> Named = new KeyValuePair<string, string>("NAME", "Kerb");

        private static Geometry GeometryOf(object quadriObject)
        {
            // Throws an InvalidCastException when the output is not a QuadriObjectCommon.
            return ((QuadriObjectCommon)quadriObject).GetFeature().Geometry;
        }

        private static NDAPI_TinSurface Tin(object quadriObject)
        {
            var geometry = GeometryOf(quadriObject);
            // A bounded solid must hold exactly one TIN boundary; Single throws otherwise.
            if (geometry is NDAPI_BoundedSolid solid)
            {
                return (NDAPI_TinSurface)solid.Boundaries.Single();
            }
            return (NDAPI_TinSurface)geometry;
        }

        private static Mesh MeshOf(double[][] vertices, params int[][] faces)
        {
            var mesh = new Mesh();
            foreach (var v in vertices)
            {
                mesh.Vertices.Add(new Point3d(v[0], v[1], v[2]));
            }
            foreach (var f in faces)
            {
                // Three indices make a triangle; any other length is taken as a quad from its
                // first four indices.
                if (f.Length == 3)
                {
                    mesh.Faces.AddFace(f[0], f[1], f[2]);
                }
                else
                {
                    mesh.Faces.AddFace(f[0], f[1], f[2], f[3]);
                }
            }
            return mesh;
        }

        // A fan of two triangles and a quad around a raised middle vertex, in millimeters.
        private static Mesh OpenMesh()
        {
            // Vertex 0 is the middle and vertices 1 to 4 are the corners of a 2000 mm square, so
            // the naked edges form that square.
            return MeshOf(new[] { new double[] { 1000, 1000, 500 }, new double[] { 0, 0, 0 }, new double[] { 2000, 0, 0 }, new double[] { 2000, 2000, 0 }, new double[] { 0, 2000, 0 } },
                new[] { 0, 1, 2 }, new[] { 0, 2, 3 }, new[] { 0, 3, 4, 1 });
        }

        private static Mesh Tetrahedron()
        {
            // Four triangles that share every edge, so the mesh is closed.
            return MeshOf(new[] { new double[] { 0, 0, 0 }, new double[] { 1000, 0, 0 }, new double[] { 0, 1000, 0 }, new double[] { 0, 0, 1000 } },
                new[] { 0, 2, 1 }, new[] { 0, 1, 3 }, new[] { 1, 2, 3 }, new[] { 0, 3, 2 });
        }

        private static PolyCurve Loop(params Point3d[] corners)
        {
            var curve = new PolyCurve();
            for (int i = 0; i < corners.Length; i++)
            {
                // The modulo joins the last corner back to the first, closing the loop.
                curve.Append(new Line(corners[i], corners[(i + 1) % corners.Length]));
            }
            return curve;
        }

        [Fact]
        public void PointLineAndMultipointAreInMetersWithTheExportProperties()
        {
            TestHost.OpenModel(UnitSystem.Millimeters);
            var properties = new Comp_ConstructExportProperties();
            TestHost.Feed(properties, 0, "Kerb");
            var point = new comp_ConstructNDAPI_Point();
            var line = new comp_ConstructNDAPI_Linestring();
            var multipoint = new comp_ConstructNDAPI_Multipoint();
            foreach (var component in new GH_Component[] { point, line, multipoint })
            {
                TestHost.Feed(component, 0, new Point3d(1000, 2000, 3000), new Point3d(4000, 5500, 0));
                // Output 0 of the properties component goes to input 1 of each geometry component;
                // properties is listed first in the solve below.
                TestHost.Connect(properties, 0, component, 1);
            }
            TestHost.Solve(properties, point, line, multipoint);

            var points = TestHost.Output(point);
            // Points give one object each, while the line string and the multipoint each give one
            // object holding both points. All coordinates are scaled by 1/1000 to meters.
            Assert.Equal("1,2,3 4,5.5,0", TestHost.Xyz(points.Select(p => (NDAPI_Point)GeometryOf(p))));
            Assert.Equal("1,2,3 4,5.5,0", TestHost.Xyz(((NDAPI_LineString)GeometryOf(TestHost.Output(line).Single())).Points));
            Assert.Equal("1,2,3 4,5.5,0", TestHost.Xyz(((NDAPI_MultiPoint)GeometryOf(TestHost.Output(multipoint).Single())).Geometries));
            Assert.All(points.Concat(TestHost.Output(line)).Concat(TestHost.Output(multipoint)),
                o => Assert.Contains(Named, ((QuadriObjectCommon)o).GetFeature().Attributes));

            // A new solution leaves the multipoint given before as it was.
            var earlier = TestHost.Output(multipoint).Single();
            // Only one point is fed now, so an earlier object that had been changed would show one
            // geometry instead of two.
            TestHost.Feed(multipoint, 0, new Point3d(0, 0, 0));
            TestHost.Solve(properties, multipoint);
            Assert.Equal(2, ((NDAPI_MultiPoint)GeometryOf(earlier)).Geometries.Count);
        }

        [Fact]
        public void SurfaceIsATinBoundedByTheNakedEdgeOrASolidForAClosedMesh()
        {
            TestHost.OpenModel(UnitSystem.Millimeters);
            // A vertical 3000 by 1000 mm square in the XZ plane, made planar with a 0.001
            // tolerance.
            var square = Brep.CreatePlanarBreps(Loop(new Point3d(0, 0, 0), new Point3d(3000, 0, 0), new Point3d(3000, 0, 1000), new Point3d(0, 0, 1000)), 0.001)[0];
            var surface = new comp_ConstructNDAPI_TinSurface();
            TestHost.Feed(surface, 0, OpenMesh(), square, Tetrahedron());
            TestHost.Feed(surface, 1, TestHost.Properties("NAME", "Kerb"));
            TestHost.Solve(surface);

            var output = TestHost.Output(surface);
            // The open mesh and the brep give surfaces; the closed tetrahedron gives a bounded
            // solid.
            Assert.Equal(new[] { typeof(QuadriSurface), typeof(QuadriSurface), typeof(QuadriBoundedSolid) }, output.Select(o => o.GetType()));
            var fan = Tin(output[0]);
            Assert.Equal("1,1,0.5 0,0,0 2,0,0 2,2,0 0,2,0", TestHost.Xyz(fan.Vertexes));
            // The two triangles keep their order, and the quad 0,3,4,1 splits into 0,3,4 and
            // 0,4,1.
            Assert.Equal(new uint[] { 0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 1 }, fan.Indexes);
            // The ring is the four naked edges, listed once without repeating the first point.
            Assert.Equal("0,0,0 2,0,0 2,2,0 0,2,0", TestHost.Xyz(((NDAPI_LineString)fan.Boundary.OuterRing).Points));
            var planar = Tin(output[1]);
            Assert.Equal("0,0,0 3,0,0 3,0,1 0,0,1", TestHost.Xyz(planar.Vertexes));
            Assert.Equal(new uint[] { 0, 1, 2, 0, 2, 3 }, planar.Indexes);
            Assert.Equal("0,0,0 3,0,0 3,0,1 0,0,1", TestHost.Xyz(((NDAPI_LineString)planar.Boundary.OuterRing).Points));
            Assert.Equal("0,0,0 1,0,0 0,1,0 0,0,1", TestHost.Xyz(Tin(output[2]).Vertexes));
            // Twelve indices are the tetrahedron's four triangles.
            Assert.Equal(12, Tin(output[2]).Indexes.Count);
            Assert.All(output, o => Assert.Contains(Named, ((QuadriObjectCommon)o).GetFeature().Attributes));
        }

        [Fact]
        public void SolidIsABoundedSolidFromAClosedMeshOrABoxBrep()
        {
            TestHost.OpenModel(UnitSystem.Millimeters);
            var solid = new comp_ConstructNDAPI_BoundedSolid();
            // The box spans 1000 by 2000 by 3000 mm, which is 1, 2 and 3 m.
            TestHost.Feed(solid, 0, Tetrahedron(), Brep.CreateFromBox(new BoundingBox(new Point3d(0, 0, 0), new Point3d(1000, 2000, 3000))));
            TestHost.Feed(solid, 1, TestHost.Properties("NAME", "Kerb"));
            TestHost.Solve(solid);

            var output = TestHost.Output<QuadriBoundedSolid>(solid);
            Assert.Equal(2, output.Count);
            Assert.Equal("0,0,0 1,0,0 0,1,0 0,0,1", TestHost.Xyz(Tin(output[0]).Vertexes));
            // The tetrahedron's face order and winding are kept as in the mesh.
            Assert.Equal(new uint[] { 0, 2, 1, 0, 1, 3, 1, 2, 3, 0, 3, 2 }, Tin(output[0]).Indexes);
            var box = Tin(output[1]);
            // The box's vertex order is not fixed, so its vertices are sorted by X, then Y, then Z
            // before comparing.
            Assert.Equal("0,0,0 0,0,3 0,2,0 0,2,3 1,0,0 1,0,3 1,2,0 1,2,3", TestHost.Xyz(box.Vertexes.OrderBy(p => p.X).ThenBy(p => p.Y).ThenBy(p => p.Z)));
            // 36 indices are 12 triangles, two per box face. All indices being below 8 means the
            // faces share the eight corners rather than repeating them.
            Assert.Equal(36, box.Indexes.Count);
            Assert.All(box.Indexes, i => Assert.True(i < 8));
            Assert.Contains(Named, output[1].GetFeature().Attributes);
        }

        [Fact]
        public void SurfaceAndSolidRefuseOtherGeometry()
        {
            TestHost.OpenModel();
            var curve = Loop(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0));
            var surface = new comp_ConstructNDAPI_TinSurface();
            TestHost.Feed(surface, 0, curve);
            TestHost.Feed(surface, 1, TestHost.Properties("NAME", "Kerb"));
            var solid = new comp_ConstructNDAPI_BoundedSolid();
            TestHost.Feed(solid, 0, OpenMesh(), curve);
            TestHost.Feed(solid, 1, TestHost.Properties("NAME", "Kerb"));
            TestHost.Solve(surface, solid);

            // A curve gives this single error.
            Assert.Equal(new[] { "Input geometry must be a mesh or brep." }, TestHost.Errors(surface));
            // Errors come in input order: the open mesh fails the closed check, and the curve
            // fails the type check.
            Assert.Equal(new[] { "Input geometry is not of closed solid geometry.", "Input must be of mesh or brep geometry." }, TestHost.Errors(solid));
            Assert.Empty(TestHost.Output(surface));
            Assert.Empty(TestHost.Output(solid));
        }

        [Fact]
        public void ExportPropertiesAreTheFourNamedOnesThenTheExtraPairs()
        {
            TestHost.OpenModel();
            var properties = new Comp_ConstructExportProperties();
            // Input 0 is the name, 1 the material and 3 proposed-or-existing; input 2, the
            // texture, is left unfed.
            TestHost.Feed(properties, 0, "Wall");
            TestHost.Feed(properties, 1, "Concrete");
            TestHost.Feed(properties, 3, 2.0);
            // Names in input 4 pair by position with values in input 5: Owner=City, Phase=3.
            TestHost.Feed(properties, 4, "Owner", "Phase");
            TestHost.Feed(properties, 5, "City", "3");
            var unequal = new Comp_ConstructExportProperties();
            TestHost.Feed(unequal, 4, "Owner", "Phase");
            // Two names against one value.
            TestHost.Feed(unequal, 5, "City");
            TestHost.Solve(properties, unequal);

            // TestHost.Properties reads alternating keys and values. The unfed texture becomes
            // undefined and 2.0 becomes "2". The four named pairs come first, then the extra ones.
            Assert.Equal(TestHost.Properties("NAME", "Wall", "MATERIAL", "Concrete", "TEXTURE", "undefined", "PROPOSEDOREXISTING", "2", "Owner", "City", "Phase", "3"),
                TestHost.Output<KeyValuePair<string, string>>(properties));
            Assert.Equal(new[] { "The amount of names and the amount of values must be the same." }, TestHost.Errors(unequal));
            Assert.Empty(TestHost.Output(unequal));
        }

        [Fact]
        public void TextureIsARectangleInMetersWithItsImage()
        {
            TestHost.OpenModel(UnitSystem.Millimeters);
            string image = TestHost.ImageFile();
            var texture = new comp_ConstructQuadriTexture();
            TestHost.Feed(texture, 0, image);
            // The plane through (1000,0,0) with normal (0,0,1) is the XY plane shifted along X.
            // The 2000 by 1000 mm rectangle on it gives corners from 1,0,0 to 3,1,0 in meters.
            TestHost.Feed(texture, 1, new Rectangle3d(new Plane(new Point3d(1000, 0, 0), new Vector3d(0, 0, 1)), 2000, 1000));
            TestHost.Feed(texture, 2, TestHost.Properties("NAME", "Kerb"));
            TestHost.Solve(texture);

            var output = TestHost.Output<QuadriTexture>(texture).Single();
            Assert.Equal(image, output.ImagePath);
            Assert.Equal("1,0,0 3,0,0 3,1,0 1,1,0", TestHost.Xyz(output.TextureTinSurface.Vertexes));
            // Two triangles cover the four corners: 1,2,0 and 0,2,3.
            Assert.Equal(new uint[] { 1, 2, 0, 0, 2, 3 }, output.TextureTinSurface.Indexes);
            // This ring, unlike the TIN surface rings above, repeats its first point at the end;
            // it runs from 3,1,0 through 3,0,0 and 1,0,0.
            Assert.Equal("3,1,0 3,0,0 1,0,0 1,1,0 3,1,0", TestHost.Xyz(((NDAPI_LineString)output.TextureTinSurface.Boundary.OuterRing).Points));
            // One texture coordinate per corner.
            Assert.Equal(4, output.Texture.Coordinates.Count);
            Assert.Contains(Named, output.GetFeature().Attributes);
        }

        [Fact]
        public void TextureNeedsQuadri22AndAnExistingImage()
        {
            TestHost.OpenModel();
            // Set after OpenModel, so this version holds for the solve below.
            QuadriModel.QuadriVersion = new System.Version(21, 0);
            var rectangle = new Rectangle3d(new Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)), 1, 1);
            var old = new comp_ConstructQuadriTexture();
            TestHost.Feed(old, 0, TestHost.ImageFile());
            TestHost.Feed(old, 1, rectangle);
            TestHost.Feed(old, 2, TestHost.Properties("NAME", "Kerb"));
            TestHost.Solve(old);

            QuadriModel.QuadriVersion = new System.Version(22, 0);
            // A file name in the temp folder that the test expects not to exist.
            string missing = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "qgc-missing.png");
            var texture = new comp_ConstructQuadriTexture();
            TestHost.Feed(texture, 0, missing);
            TestHost.Feed(texture, 1, rectangle);
            TestHost.Feed(texture, 2, TestHost.Properties("NAME", "Kerb"));
            TestHost.Solve(texture);

            // Version 21 gives a warning rather than an error, and no output.
            Assert.Equal(new[] { "Quadri version 22 or newer is required to use this component." }, TestHost.Warnings(old));
            Assert.Empty(TestHost.Output(old));
            // The message ends with the missing path.
            Assert.Equal(new[] { "Could not create texture. Image path does not exist: " + missing }, TestHost.Errors(texture));
            Assert.Empty(TestHost.Output(texture));
        }
    }
}
