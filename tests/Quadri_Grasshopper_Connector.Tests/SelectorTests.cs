/*
 * Tests that the selector components, fed from the Feature Selector's output, turn a design task's
 * Quadri features into Rhino points and meshes in the document's units, and warn once when a
 * feature has the wrong type. Each test opens a model through TestHost, builds a design task whose
 * calculation basis holds the geometry, and then calls SolveJoined, which wires one Feature
 * Selector to every selector under test and solves them in one document. Points are formatted as
 * invariant strings, so the assertions compare text. The grid tests call
 * Calculation.GetGridCoordinates directly, without a host solve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Rhino;
using Rhino.Geometry;
using Vianova.Novapoint.Service;
using Vianova.Novapoint.Service.Geometry;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    /// <summary>
    /// The selectors, each fed by the Feature Selector as the host joins them.
    /// </summary>
    public class SelectorTests
    {
        /// <summary>
        /// The task is wrapped in a QuadriDesignTask and fed to the Feature Selector's input 0. Its
        /// output 0 then goes to input 0 of every selector, so they all read the same feature list.
        /// </summary>
        private static void SolveJoined(GeneralDesignTask task, params GH_Component[] selectors)
        {
            var features = new comp_QuadriTaskFeatureSelector();
            TestHost.Feed(features, 0, new QuadriDesignTask(task));
            foreach (var selector in selectors)
            {
                TestHost.Connect(features, 0, selector, 0);
            }
            // The Feature Selector comes first in the array because TestHost.Solve adds the
            // components in the order given.
            TestHost.Solve(new GH_Component[] { features }.Concat(selectors).ToArray());
        }

        private static string Xyz(Point3d p)
        {
            // Invariant culture keeps a decimal comma from clashing with the separating commas,
            // and "0.###" drops trailing zeros, so (1000, 0, 500) prints as "1000,0,500".
            return FormattableString.Invariant($"{p.X:0.###},{p.Y:0.###},{p.Z:0.###}");
        }

        private static string[] Points(GH_Component selector, int output = 0)
        {
            return TestHost.Output<Point3d>(selector, output).Select(Xyz).ToArray();
        }

        private static string Counts(Mesh mesh)
        {
            // Gives "vertices/faces"; the two-triangle square TIN, for example, gives "4/2".
            return mesh.Vertices.Count + "/" + mesh.Faces.Count;
        }

        private static NDAPI_LineString Ring(params double[] xyz)
        {
            var ring = new NDAPI_LineString();
            // Reads the array as x, y, z triples, so its length must be a multiple of three or the
            // last read goes out of range.
            for (int i = 0; i < xyz.Length; i += 3)
            {
                ring.Points.Add(new NDAPI_Point(xyz[i], xyz[i + 1], xyz[i + 2]));
            }
            return ring;
        }

        private static NDAPI_TinSurface Tin(double[] xyz, params uint[] indexes)
        {
            // The indexes are taken in threes, one triangle each; (0, 1, 2, 0, 2, 3) splits a
            // square into two triangles.
            return new NDAPI_TinSurface { Vertexes = Ring(xyz).Points, Indexes = indexes.ToList() };
        }

        /// <summary>
        /// Four corners: the origin and the unit points on X, Y and Z, with indexes 0 to 3.
        /// </summary>
        private static readonly double[] Tetrahedron = { 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        /// <summary>
        /// A 1 × 1 square profile along ten meters of the X axis.
        /// </summary>
        private static NDAPI_ExtrusionSolid Extrusion()
        {
            var extrusion = new NDAPI_ExtrusionSolid { ExtrusionCurve = Ring(0, 0, 0, 10, 0, 0) };
            // The profile ring repeats its first corner to close the square.
            extrusion.AddShell(new NDAPI_BoundedSurface { OuterRing = Ring(-0.5, -0.5, 0, 0.5, -0.5, 0, 0.5, 0.5, 0, -0.5, 0.5, 0, -0.5, -0.5, 0) });
            return extrusion;
        }

        private static Alignment Alignment(double verticalEnd, params double[] stationXy)
        {
            var alignment = new Alignment { Name = "Road" };
            // stationXy holds (station, x, y) triples, and each pair of neighbouring triples
            // becomes one horizontal element, so n triples give n − 1 elements; the condition i +
            // 3 < Length stops before the last triple starts an element.
            for (int i = 0; i + 3 < stationXy.Length; i += 3)
            {
                alignment.HorizontalAlignmentElementList.Add(new HorizontalAlignmentElement
                {
                    FromStation = stationXy[i], StartX = stationXy[i + 1], StartY = stationXy[i + 2],
                    ToStation = stationXy[i + 3], EndX = stationXy[i + 4], EndY = stationXy[i + 5]
                });
            }
            // There is one vertical element from station 0 to verticalEnd, rising from 10 at a
            // gradient of 0.1, so verticalEnd 150 ends at elevation 25.
            alignment.VerticalAlignmentElementList.Add(new VerticalAlignmentElement
            {
                StartStation = 0, EndStation = verticalEnd, StartElevation = 10, EndElevation = 10 + verticalEnd / 10, StartGradient = 0.1
            });
            return alignment;
        }

        [Fact]
        public void AlignmentSelectorGivesPointsChainagesAndElementsInDocumentUnits()
        {
            TestHost.OpenModel(UnitSystem.Millimeters);
            // Three stations (0, 100, 150) give two horizontal elements, and the second one
            // becomes an arc of radius 50.
            var alignment = Alignment(150, 0, 0, 0, 100, 100, 0, 150, 140, 20);
            alignment.HorizontalAlignmentElementList[1].HorizontalElementType = HorizontalElementType.Arc;
            alignment.HorizontalAlignmentElementList[1].FromRadius = 50;
            alignment.HorizontalAlignmentElementList[1].ToRadius = 50;
            alignment.VerticalAlignmentPIElementList.Add(new VerticalAlignmentPIElement { ElementsNo = 1, Station = 75, Height = 17.5, Radius = 3000 });
            var task = TestHost.AddDesignTask("Design");
            TestHost.AddAlignment(task, alignment);
            var selector = new comp_SelectQuadriAlignment();

            SolveJoined(task, selector);

            // The document is in millimeters: station 100 lies at elevation 10 + 100 × 0.1 = 20 m,
            // which is 20000, and station 150 lies at 25 m, which is 25000.
            var points = new[] { "0,0,10000", "100000,0,20000", "140000,20000,25000" };
            Assert.Equal(points, Points(selector));
            Assert.Equal(new[] { 0, 100000, 150000.0 }, TestHost.Output<double>(selector, 1));
            var chainagePoints = TestHost.Output<KeyValuePair<double, Point3d>>(selector, 2);
            Assert.Equal(new[] { 0, 100000, 150000.0 }, chainagePoints.Select(p => p.Key));
            Assert.Equal(points, chainagePoints.Select(p => Xyz(p.Value)));
            Assert.Equal(new[] { "Line;0;0;0;100000;0;0;100000;0;0", "Arc;50000;50000;100000;150000;0;100000;140000;0;20000" },
                TestHost.Output<string>(selector, 3));
            Assert.Equal(new[] { "Line;False;0;0;150000;10000;25000;0.1" }, TestHost.Output<string>(selector, 4));
            // Every value of the PI element is scaled: 75 m to 75000, 17.5 to 17500 and a radius
            // of 3000 to 3000000.
            Assert.Equal(new[] { "1;75000;17500;3000000" }, TestHost.Output<string>(selector, 5));
            Assert.Empty(TestHost.Warnings(selector));

            // A second solve reads the model's alignment as the first did.
            var again = new comp_SelectQuadriAlignment();
            SolveJoined(task, again);
            // All six outputs of both solves must be equal.
            for (int output = 0; output < 6; output++)
            {
                Assert.Equal(TestHost.Output(selector, output), TestHost.Output(again, output));
            }
        }

        [Fact]
        public void AlignmentSelectorLeavesOutPointsWithoutElevationWithOneWarning()
        {
            TestHost.OpenModel();
            var task = TestHost.AddDesignTask("Design");
            // The vertical profile ends at station 100, but the horizontal elements run to station
            // 200, so the points at stations 150 and 200 have no elevation.
            TestHost.AddAlignment(task, Alignment(100, 0, 0, 0, 100, 100, 0, 150, 150, 0, 200, 200, 0));
            var selector = new comp_SelectQuadriAlignment();

            SolveJoined(task, selector);

            Assert.Equal(new[] { "0,0,10", "100,0,20" }, Points(selector));
            Assert.Equal(new[] { 0, 100.0 }, TestHost.Output<double>(selector, 1));
            // Both points are left out, yet they raise only this one warning.
            Assert.Equal(new[] { "Warning: One or more coordinates have insufficient information." }, TestHost.Warnings(selector));
        }

        [Fact]
        public void PointLineAndMultipointSelectorsGivePointsInDocumentUnits()
        {
            TestHost.OpenModel(UnitSystem.Millimeters);
            // The second vertex, (1, 0, 0.5), should come out as "1000,0,500" in millimeters.
            var polyline = new NDAPI_Polyline { Vertices = { new PolylineVertex(0, 0, 0), new PolylineVertex(1, 0, 0.5) } };
            var multipoint = new NDAPI_MultiPoint();
            multipoint.AddGeometry(new NDAPI_Point(1, 1, 1));
            multipoint.AddGeometry(new NDAPI_Point(2, 2, 2));
            // The basis mixes the types: each selector outputs only its own kind of feature, in
            // basis order, so the point selector gives two points.
            var task = TestHost.DesignTaskWithBasis(new NDAPI_Point(1, 2, 3), polyline, multipoint, new NDAPI_Point(4, 5, 6));
            var point = new comp_SelectQuadriPoint();
            var line = new comp_SelectQuadriLine();
            var multi = new comp_SelectQuadriMultiPoint();

            SolveJoined(task, point, line, multi);

            Assert.Equal(new[] { "1000,2000,3000", "4000,5000,6000" }, Points(point));
            Assert.Equal(new[] { "0,0,0", "1000,0,500" }, Points(line));
            Assert.Equal(new[] { "1000,1000,1000", "2000,2000,2000" }, Points(multi));
        }

        [Fact]
        public void SurfaceSelectorMeshesTinGridSolidAndExtrusionAndWarnsForAPoint()
        {
            TestHost.OpenModel(UnitSystem.Millimeters);
            // Vertex 2 of this unit square is (1, 1, 0), which is checked below as "1000,1000,0".
            var tin = Tin(new double[] { 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0 }, 0, 1, 2, 0, 2, 3);
            // Heights 0 to 8 are laid out from corner (10, 20) at a spacing of 1, along X.
            var grid = new NDAPI_GridSurface
            {
                NumberOfRows = 3, NumberOfColumns = 3, GridSize = 1, GridValues = Enumerable.Range(0, 9).Select(v => (double)v).ToList(),
                LowleftCorner = new NDAPI_Point(10, 20, 0), DirectionVerter = new NDAPI_Point(1, 0, 0)
            };
            var solid = new NDAPI_BoundedSolid();
            // One TIN boundary of four triangles that share the four corners gives the "4/4" mesh.
            solid.AddBoundary(Tin(Tetrahedron, 0, 2, 1, 0, 1, 3, 1, 2, 3, 0, 3, 2));
            var task = TestHost.DesignTaskWithBasis(tin, grid, solid, Extrusion(), new NDAPI_Point(1, 2, 3));
            var selector = new comp_SelectQuadriSurface();

            SolveJoined(task, selector);

            // Five features give four meshes, and the point adds the only warning.
            var meshes = TestHost.Output<Mesh>(selector);
            // A 3 × 3 grid has 4 cells, 8 triangles.
            Assert.Equal(new[] { "4/2", "9/8", "4/4", "8/12" }, meshes.Select(Counts));
            Assert.Equal("1000,1000,0", Xyz(meshes[0].Vertices.ToPoint3dArray()[2]));
            // Vertex 4 is the middle of the grid, at row 1 and column 1: (10 + 1, 20 + 1, height
            // 4) in millimeters.
            Assert.Equal("11000,21000,4000", Xyz(meshes[1].Vertices.ToPoint3dArray()[4]));
            // The extrusion curve ends at X = 10 m, which is 10000 mm; the comparison is to six
            // decimals.
            Assert.Equal(10000, meshes[3].Vertices.ToPoint3dArray().Max(p => p.X), 6);
            Assert.Equal(new[] { "Input Quadri Feature is not of valid surface type." }, TestHost.Warnings(selector));
        }

        [Fact]
        public void GridMeshHasACellForEachFourHeights()
        {
            TestHost.OpenModel();
            // Three rows of four columns give 2 × 3 = 6 cells at a spacing of 2.
            var grid = new NDAPI_GridSurface
            {
                NumberOfRows = 3, NumberOfColumns = 4, GridSize = 2, GridValues = Enumerable.Range(0, 12).Select(v => (double)v).ToList(),
                LowleftCorner = new NDAPI_Point(10, 20, 0), DirectionVerter = new NDAPI_Point(1, 0, 0)
            };
            // Vertex 0 is given the value that the grid treats as a missing height.
            grid.GridValues[0] = -999999;

            var mesh = Calculation.GetGridCoordinates(grid, UnitSystem.Meters);

            // Vertex 0 has no height, so the cell it starts is left out; each cell is two triangles.
            var faces = mesh.Faces.ToList();
            // The even faces are each cell's first triangle; the cell that starts at vertex 0 is
            // gone, and vertex 3 ends a row, so cells start at 1, 2, 4, 5 and 6.
            Assert.Equal(new[] { 1, 2, 4, 5, 6 }, faces.Where((f, i) => i % 2 == 0).Select(f => f.A));
            // Faces 8 and 9 form the last cell: vertex 6, its right neighbour 7, the diagonal 11
            // and the vertex 10 above it.
            Assert.Equal(new[] { "6,7,11", "6,11,10" }, faces.Skip(8).Select(f => f.A + "," + f.B + "," + f.C));
            // Vertex 6 is at row 1 and column 2: x = 10 + 2 × 2 = 14, y = 20 + 1 × 2 = 22, with
            // height 6.
            Assert.Equal("14,22,6", Xyz(mesh.Vertices.ToPoint3dArray()[6]));

            // With fewer heights than rows times columns, there is nothing to mesh.
            grid.GridValues.RemoveAt(11);
            Assert.Empty(Calculation.GetGridCoordinates(grid, UnitSystem.Meters).Faces.ToList());
        }

        [Fact]
        public void GridRowsFollowTheGridsDirection()
        {
            // With direction (0, ±1), vertex 1 lies one grid size of 5 from the corner along that
            // direction, at y = 200 ± 5.
            foreach (var (y, second) in new[] { (1, "100,205,0"), (-1, "100,195,0") })
            {
                var grid = new NDAPI_GridSurface
                {
                    NumberOfRows = 2, NumberOfColumns = 3, GridSize = 5, GridValues = new List<double>(new double[6]),
                    LowleftCorner = new NDAPI_Point(100, 200, 0), DirectionVerter = new NDAPI_Point(0, y, 0)
                };

                var mesh = Calculation.GetGridCoordinates(grid, UnitSystem.Meters);

                Assert.Equal(second, Xyz(mesh.Vertices.ToPoint3dArray()[1]));
            }
        }

        [Fact]
        public void SolidSelectorMeshesBoundedSolidAndExtrusionAndWarnsForASurface()
        {
            TestHost.OpenModel();
            var solid = new NDAPI_BoundedSolid();
            // The same tetrahedron as four separate triangle surfaces: no corners are shared, so
            // the mesh has 12 vertices and 4 faces.
            foreach (var face in new[] { new[] { 0, 2, 1 }, new[] { 0, 1, 3 }, new[] { 1, 2, 3 }, new[] { 0, 3, 2 } })
            {
                // Takes the three coordinates of each corner index v from the flat Tetrahedron
                // array.
                var corners = face.SelectMany(v => Tetrahedron.Skip(3 * v).Take(3)).ToArray();
                solid.AddBoundary(new NDAPI_BoundedSurface { OuterRing = Ring(corners) });
            }
            // A TIN of a single triangle is a surface, not a solid, so it gives the warning.
            var task = TestHost.DesignTaskWithBasis(solid, Extrusion(), Tin(Tetrahedron, 0, 1, 2));
            var selector = new comp_SelectQuadriSolid();

            SolveJoined(task, selector);

            Assert.Equal(new[] { "12/4", "8/12" }, TestHost.Output<Mesh>(selector).Select(Counts));
            Assert.Equal(new[] { "Input Quadri Feature is not of valid solid type." }, TestHost.Warnings(selector));
        }
    }
}
