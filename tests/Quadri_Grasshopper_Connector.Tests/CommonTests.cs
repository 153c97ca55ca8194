/*
 * Tests the shared helpers. ComboBoxWrap fills its list from the open model's tasks or from
 * features, and Common reports whether a Quadri model is open. PropertyExprHelper and
 * QuadriInquire translate property paths between names and ids. Models are built through TestHost
 * and closed through QuadriModel.Close, after which the populate methods report false and leave
 * the list empty.
 */
using System.Collections.Generic;
using System.Linq;
using Novapoint.Service.TaskConnector;
using Vianova.Novapoint.Service;
using Vianova.Novapoint.Service.Geometry;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    public class CommonTests
    {
        private static List<string> Items(ComboBoxWrap wrap)
        {
            // Reads the items' display text in list order.
            return wrap.internalComboBox.Items.Cast<object>().Select(i => i.ToString()).ToList();
        }

        [Fact]
        public void ComboBoxListsTheTaggedLeafTasksByName()
        {
            TestHost.OpenModel();
            TestHost.AddDesignTask("Beta");
            // An untagged folder with a tagged child: only tagged tasks without children are
            // listed, and the folder shows up only in Gamma's path.
            var folder = TestHost.AddDesignTask("Folder", tagged: false);
            TestHost.AddDesignTask("Gamma", folder);
            TestHost.AddDesignTask("Alpha");
            var wrap = new ComboBoxWrap(QuadriType.TASK);

            Assert.True(wrap.PopulateComboboxWithTasks());

            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, Items(wrap));
            // Items are sorted by name, so the last one is Gamma; its FullPath is the parent path
            // with a trailing slash.
            Assert.Equal("Folder/", wrap.internalComboBox.Items.Cast<ComboBoxItem>().Last().FullPath);

            QuadriModel.Close();
            // With no model open, populating fails and clears the items listed before.
            Assert.False(wrap.PopulateComboboxWithTasks());
            Assert.Empty(Items(wrap));
        }

        [Fact]
        public void ComboBoxListsTheFeaturesOfItsTypeByName()
        {
            TestHost.OpenModel();
            var basis = TestHost.AddDesignTask("Basis", tagged: false);
            foreach (var name in new[] { "Zed", "Ann" })
            {
                // Two polylines (added Zed, then Ann) and a point Bob sit on an untagged basis
                // task that the design task's calculation basis selects.
                TestHost.AddFeature(basis, name, new NDAPI_Polyline { Vertices = { new PolylineVertex(0, 0, 0), new PolylineVertex(1, 0, 0) } });
            }
            TestHost.AddFeature(basis, "Bob", new NDAPI_Point(1, 2, 3));
            var task = TestHost.AddDesignTask("Design");
            task.CalculationBasisQuery.SelectedTasks.Add(basis);
            var features = TestHost.SelectFeatures(task);
            var lines = new ComboBoxWrap(QuadriType.LINE);

            Assert.True(lines.PopulateComboBoxWithFeatures(features));
            // Only LINE features are listed, sorted by name; the point Bob is left out.
            Assert.Equal(new[] { "Ann", "Zed" }, Items(lines));

            var alignments = new ComboBoxWrap(QuadriType.ALIGNMENT);
            // No alignment among the features gives false. An empty feature list also gives false
            // and clears Ann and Zed.
            Assert.False(alignments.PopulateComboBoxWithFeatures(features));
            Assert.False(lines.PopulateComboBoxWithFeatures(new List<QuadriFeature>()));
            Assert.Empty(Items(lines));
        }

        [Fact]
        public void ConnectionStatusTellsWhetherAModelIsOpen()
        {
            // Created before any model is opened, yet the status follows each open and close, so
            // it is read at each call rather than at construction.
            var common = new Common();
            TestHost.OpenModel();
            Assert.True(common.GetQuadriConnectionStatus());
            QuadriModel.Close();
            Assert.False(common.GetQuadriConnectionStatus());
        }

        [Fact]
        public void PropertyExpressionsTranslateBetweenNamesAndIds()
        {
            var nameToId = new Dictionary<string, string> { { "Material", "1001" }, { "Layer", "1002" }, { "Name", "1003" } };

            // Each |-separated part is mapped on its own, and an index suffix such as [2] is kept
            // after the id.
            Assert.Equal("1002|1003[2]|1001", PropertyExprHelper.TransformNameToId("Layer|Name[2]|Material", nameToId));
            // A name missing from the dictionary passes through unchanged.
            Assert.Equal("Unknown|1002", PropertyExprHelper.TransformNameToId("Unknown|Layer", nameToId));
            // The inverted dictionary maps ids back, so the round trip gives the original
            // expression.
            var idToName = PropertyExprHelper.ToAttributeIdNameDict(nameToId);
            Assert.Equal("Layer|Name[2]|Material", PropertyExprHelper.TransformIdToName("1002|1003[2]|1001", idToName));

            // The dictionary of a query: each part of a property path, OBJ_ attributes left out.
            TestHost.OpenModel();
            var task = TestHost.DesignTaskWithBasis(new NDAPI_Point(0, 0, 0));
            task.CalculationBasisQuery.SelectedTasks[0].ResultFeatures[0].Attributes.Add(new KeyValuePair<string, string>("Material|Grade[1]", "S355"));
            var dictionary = QuadriInquire.GetAttributeNameIdDictForQuery(task.CalculationBasisQuery);
            // The path Material|Grade[1] contributes both of its parts, with the index suffix
            // dropped; the value S355 is not a key.
            Assert.Equal(new[] { "Grade", "Material" }, dictionary.Keys.OrderBy(k => k));
        }
    }
}
