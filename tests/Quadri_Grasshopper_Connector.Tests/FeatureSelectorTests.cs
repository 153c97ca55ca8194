/*
 * Covers the feature selector. From a design task's calculation basis it returns each feature
 * once, with its type and name, plus alignment features and the tasks they came from. It also
 * appends requested property values to each feature's text, handles only the first of several
 * design tasks, and keeps its persisted property lists through Read and Write.
 */
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Vianova.Novapoint.Service;
using Vianova.Novapoint.Service.Geometry;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    public class FeatureSelectorTests
    {
        /// <summary>
        /// A two-vertex polyline that stands for a line feature in the basis.
        /// </summary>
        private static NDAPI_Polyline Polyline()
        {
            return new NDAPI_Polyline { Vertices = { new PolylineVertex(0, 0, 0), new PolylineVertex(1, 0, 0) } };
        }

        [Fact]
        public void GivesEachFeatureOfTheCalculationBasisOnceAndItsTasks()
        {
            TestHost.OpenModel();
            // The multipoint holds one point and the bounded solid one TIN boundary, so neither is
            // empty.
            var multipoint = new NDAPI_MultiPoint();
            multipoint.AddGeometry(new NDAPI_Point(1, 1, 1));
            var solid = new NDAPI_BoundedSolid();
            solid.AddBoundary(new NDAPI_TinSurface());
            // The six basis geometries come back named F0 to F5 by their position in this list.
            var task = TestHost.DesignTaskWithBasis(
                new NDAPI_Point(1, 2, 3), Polyline(), multipoint, new NDAPI_TinSurface(), solid, new NDAPI_ExtrusionSolid());
            var alignment = new Alignment { Name = "Road" };
            TestHost.AddAlignment(task, alignment);
            var selector = new comp_QuadriTaskFeatureSelector();
            TestHost.Feed(selector, 0, new QuadriDesignTask(task));

            TestHost.Solve(selector);

            var features = TestHost.Output<QuadriFeature>(selector);
            // Output is not in basis order: the line and surface come first, then point,
            // multipoint, bounded solid and extrusion, with the alignment last.
            Assert.Equal(
                new[] { "LINE F1", "SURFACE F3", "POINT F0", "MULTIPOINT F2", "BOUNDEDSOLID F4", "EXTRUSION F5", "ALIGNMENT Road" },
                features.Select(f => f.QuadriType + " " + f.NTCFeatureName));
            // The alignment feature keeps a reference to the very Alignment object that was added.
            Assert.Same(alignment, features.Last().NTCAlignmentTask);
            // The second output lists each source task once, with its tool type upper-cased; the
            // basis task is named Basis.
            Assert.Equal(new[] { "GENERALDESIGN;Basis", "ALIGNMENTDESIGN;Road" },
                TestHost.Output<QuadriTask>(selector, 1).Select(t => t.TOOLTYPE.ToUpper() + ";" + t.NTCTask.Name));
            Assert.Empty(TestHost.Errors(selector));
            Assert.Empty(TestHost.Warnings(selector));
        }

        [Fact]
        public void AlignmentsReachedThroughACollectionNeedQuadri22()
        {
            TestHost.OpenModel();
            var task = TestHost.AddDesignTask("Design");
            var alignment = new Alignment { Name = "Road" };
            var collection = new CollectionTask { Name = "Roads" };
            // The alignment is reachable only through the collection's selection query, not
            // directly from the design task.
            collection.SelectionQuery.SelectedTasks.Add(TestHost.AddAlignment(task, alignment));
            task.CalculationBasisQuery.SelectedTasks = new List<Task> { collection };
            QuadriModel.ProductControlTasks.ChildTasks.Add(collection);

            // With the model's default version, the alignment is found through the collection.
            Assert.Same(alignment, TestHost.SelectFeatures(task).Single().NTCAlignmentTask);

            // Lowering the model's Quadri version to 21.0 hides the alignment reached through the
            // collection.
            QuadriModel.QuadriVersion = new System.Version(21, 0);
            Assert.Empty(TestHost.SelectFeatures(task));
        }

        [Fact]
        public void RequestedPropertiesAreInTheFeaturesText()
        {
            TestHost.OpenModel();
            var task = TestHost.DesignTaskWithBasis(new NDAPI_Point(1, 2, 3), Polyline());
            var basis = task.CalculationBasisQuery.SelectedTasks[0];
            basis.ResultFeatures[0].Attributes.Add(new KeyValuePair<string, string>("Material", "Steel"));
            basis.ResultFeatures[1].Attributes.Add(new KeyValuePair<string, string>("Colour", "Red"));

            // Names are trimmed and empty ones dropped; the fields follow the names; a property a feature lacks reads N/A.
            var features = TestHost.SelectFeatures(task, " Material ", "", "Colour");

            // The line F1 comes before the point F0; each <n> index counts names after the empty
            // one is dropped, so Colour is <1>.
            Assert.Equal(2, features.Count);
            Assert.EndsWith(";F1;<0>N/A;<1>Red", features[0].ToString());
            // A point's text carries its coordinates with three decimals and the unit name.
            Assert.EndsWith(";F0 (1.000, 2.000, 3.000)[Meters];<0>Steel;<1>N/A", features[1].ToString());
        }

        [Fact]
        public void TakesTheFirstTaskAndFailsOnAnEmptyTaskList()
        {
            TestHost.OpenModel();
            var first = TestHost.DesignTaskWithBasis(new NDAPI_Point(1, 2, 3));
            var second = TestHost.DesignTaskWithBasis(Polyline());
            var selector = new comp_QuadriTaskFeatureSelector();
            // Two tasks on input 0 give output for the first only, plus a Blank-level remark.
            TestHost.Feed(selector, 0, new QuadriDesignTask(first), new QuadriDesignTask(second));

            TestHost.Solve(selector);

            Assert.Equal(new[] { "F0" }, TestHost.Output<QuadriFeature>(selector).Select(f => f.NTCFeatureName));
            Assert.Equal(new[] { "When giving multiple Design Tasks as input, only the first task will be handled." },
                selector.RuntimeMessages(GH_RuntimeMessageLevel.Blank));

            // A calculation basis task (the selector's second output) is no design task.
            TestHost.Feed(selector, 0, new QuadriTask(first));
            TestHost.Solve(selector);

            // A plain QuadriTask counts as no design task, so the list is empty, an error is
            // raised and the output is cleared.
            Assert.Contains("Input task list is empty.", TestHost.Errors(selector));
            Assert.Empty(TestHost.Output(selector));
        }

        [Fact]
        public void WriteKeepsThePropertyListsThatReadGot()
        {
            // Builds a chunk in the stored layout: one child chunk per list with a Count and Item0
            // to ItemN strings.
            var saved = new GH_LooseChunk("saved");
            var lists = new Dictionary<string, string[]>
            {
                { "_persistentNamePropertyExprList", new[] { "Material", "Layer|Colour" } },
                { "_persistentIdPropertyExprList", new[] { "1001", "1002|1003" } }
            };
            foreach (var list in lists)
            {
                var chunk = saved.CreateChunk(list.Key);
                chunk.SetInt32("Count", list.Value.Length);
                for (int i = 0; i < list.Value.Length; i++)
                {
                    chunk.SetString("Item" + i, list.Value[i]);
                }
            }
            var selector = new comp_QuadriTaskFeatureSelector();
            // Read must accept this layout, and Write must reproduce the same chunks with the same
            // values in order.
            Assert.True(selector.Read(saved));

            var written = new GH_LooseChunk("written");
            Assert.True(selector.Write(written));

            foreach (var list in lists)
            {
                var chunk = written.FindChunk(list.Key);
                var items = Enumerable.Range(0, chunk.GetInt32("Count")).Select(i => chunk.GetString("Item" + i));
                Assert.Equal(list.Value, items);
            }
        }
    }
}
