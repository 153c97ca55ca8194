/*
 * Exercises the design task selector component on models built through TestHost. It checks four
 * things: the selector lists tagged leaf tasks by name, it registers the template found in the
 * package directory under XDG_CONFIG_HOME, it remarks when no package exists and fails when no
 * model is open, and its context menu solves it again. Tests that change XDG_CONFIG_HOME save the
 * old value first and restore it in a finally block, so later tests see the earlier setting even
 * after a failed assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Rhino;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    public class DesignTaskSelectorTests
    {
        /// <summary>
        /// Reads the selector's first output as QuadriDesignTask items and projects the wrapped
        /// task names, so assertions compare plain string lists in output order.
        /// </summary>
        private static List<string> Names(GH_Component selector)
        {
            return TestHost.Output<QuadriDesignTask>(selector).Select(t => t.NTCDesignTask.Name).ToList();
        }

        [Fact]
        public void ListsTaggedLeafTasksByNameAndRegistersTheTemplate()
        {
            // QuadriTemplateImporter joins the package path with backslashes; on Linux they are part of the file names.
            string root = Path.Combine(Path.GetTempPath(), "qgc-" + Guid.NewGuid().ToString("N"));
            string config = Path.Combine(root, "cfg");
            // The tail is joined with literal backslashes, so on Linux the whole package path
            // after cfg is a single file name rather than nested folders, matching what the
            // importer builds.
            string package = config + @"\McNeel\Rhinoceros\packages\" + RhinoApp.Version.Major + @".0\" + CommonAttributes.ApplicationName + @"\";
            string template = package + @"1.2.3\RhinoGrasshopperTemplate";
            Directory.CreateDirectory(config);
            // The manifest's first line is the version folder that appears in the template path
            // asserted below; the second line is extra content.
            File.WriteAllText(package + "manifest.txt", "1.2.3\nother line\n");
            // Creating the template directory is what lets the importer find and register it.
            Directory.CreateDirectory(template);
            string saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Points the package lookup at the temporary tree; the saved value may be null, and
            // restoring null removes the variable again.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            try
            {
                TestHost.OpenModel();
                TestHost.AddDesignTask("Zeta");
                // Folder is untagged and has the tagged child Mid, so only Mid should be listed;
                // the untagged leaf Untagged is left out as well.
                var folder = TestHost.AddDesignTask("Folder", tagged: false);
                TestHost.AddDesignTask("Mid", folder);
                TestHost.AddDesignTask("Alpha");
                TestHost.AddDesignTask("Untagged", tagged: false);
                var selector = new comp_SelectQuadriTask();

                TestHost.Solve(selector);

                // Expected names are in alphabetical order although the tasks were added as Zeta,
                // Mid, Alpha.
                Assert.Equal(new[] { "Alpha", "Mid", "Zeta" }, Names(selector));
                Assert.Equal(new[] { new KeyValuePair<string, string>("RhinoGrasshopperTemplate", template) }, QuadriModel.RegisteredTemplates);
                // No Blank-level message is expected when the package is found, unlike the
                // missing-package case below.
                Assert.Empty(selector.RuntimeMessages(GH_RuntimeMessageLevel.Blank));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved);
                // Recursive delete removes the manifest and template directory created under root.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void WithoutAPackageItRemarksAndWithoutAModelItFails()
        {
            string saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // A fresh directory name that is never created, so the package lookup has nothing to
            // examine.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "qgc-none-" + Guid.NewGuid().ToString("N")));
            try
            {
                TestHost.OpenModel();
                TestHost.AddDesignTask("A");
                var selector = new comp_SelectQuadriTask();

                TestHost.Solve(selector);

                Assert.Equal(new[] { "A" }, Names(selector));
                // The missing package is reported as a single Blank-level remark, and the task
                // list is still produced.
                Assert.StartsWith("Failed to examine QuadriGrasshopperConnector package directory.", selector.RuntimeMessages(GH_RuntimeMessageLevel.Blank).Single());
                Assert.Empty(QuadriModel.RegisteredTemplates);

                // Closing the model and solving again turns the same component into an error case
                // with an empty output.
                QuadriModel.Close();
                TestHost.Solve(selector);

                Assert.Equal(new[] { "No Quadri model is open." }, TestHost.Errors(selector));
                Assert.Empty(TestHost.Output(selector));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved);
            }
        }

        [Fact]
        public void ItsMenuItemSolvesItAgain()
        {
            TestHost.OpenModel();
            TestHost.AddDesignTask("B");
            var selector = new comp_SelectQuadriTask();
            TestHost.Solve(selector);
            // Task A is added after the first solve, so it only appears if the menu item triggers
            // a new solution.
            TestHost.AddDesignTask("A");
            var menu = new ContextMenuStrip();
            selector.AppendMenuItems(menu);

            // Single fails unless exactly one menu item has this text; the assertion follows the
            // click directly, so the click must have solved the component before returning.
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Update Design Task list and contents.").PerformClick();

            Assert.Equal(new[] { "A", "B" }, Names(selector));
        }
    }
}
