using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Rhino;
using Vianova.Novapoint.Service.Geometry;
using Xunit;

// The model, the Rhino document and Grasshopper documents are shared state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quadri_Grasshopper_Connector.Tests
{
    /// <summary>
    /// Does the host's part for the tests: builds a stand-in Quadri model, and solves the plug-in's components in a
    /// Grasshopper stand-in document, upstream first, as the host example does.
    /// </summary>
    public static class TestHost
    {
        /// <summary>
        /// The value put under EXTERNAL_SYSTEM_TAG on tagged design tasks.
        /// </summary>
        public const string RhinoTag = "Rhino";

        /// <summary>
        /// Opens a new, empty Quadri model (version 22) with the Rhino document in the given units.
        /// </summary>
        public static void OpenModel(UnitSystem units = UnitSystem.Meters)
        {
            QuadriModel.Open();
            QuadriModel.QuadriVersion = new Version(22, 0);
            RhinoDoc.ActiveDoc.ModelUnitSystem = units;
        }

        /// <summary>
        /// Basis tasks pass tagged: false, so only the Design task carries the tag.
        /// </summary>
        public static GeneralDesignTask AddDesignTask(string name, Task parent = null, bool tagged = true)
        {
            var task = new GeneralDesignTask { Name = name };
            if (tagged)
            {
                task.SetProperty("EXTERNAL_SYSTEM_TAG", RhinoTag);
            }
            (parent ?? QuadriModel.GeneralDesignTasks).ChildTasks.Add(task);
            return task;
        }

        public static Feature AddFeature(Task task, string name, Geometry geometry, params string[] attributeKeysAndValues)
        {
            // NextId is static and never reset, so ids stay unique across all tests in a run.
            var feature = new Feature { Id = NextId++, Geometry = geometry };
            feature.Attributes.Add(new KeyValuePair<string, string>("OBJ_NAME", name));
            // A trailing key without a value is ignored.
            for (int i = 0; i + 1 < attributeKeysAndValues.Length; i += 2)
            {
                feature.Attributes.Add(new KeyValuePair<string, string>(attributeKeysAndValues[i], attributeKeysAndValues[i + 1]));
            }
            task.ResultFeatures.Add(feature);
            return feature;
        }

        private static int NextId = 1000;

        /// <summary>
        /// A design task whose calculation basis is a task holding the given geometries, one feature each, named F0, F1, ...
        /// </summary>
        public static GeneralDesignTask DesignTaskWithBasis(params Geometry[] geometries)
        {
            var basis = AddDesignTask("Basis", tagged: false);
            for (int i = 0; i < geometries.Length; i++)
            {
                AddFeature(basis, "F" + i, geometries[i]);
            }
            var task = AddDesignTask("Design");
            // The basis task is what the Design task's selectors read features from.
            task.CalculationBasisQuery.SelectedTasks.Add(basis);
            return task;
        }

        /// <summary>
        /// An alignment design task in the model, with the alignment's design curve as its feature, added to the design
        /// task's calculation basis.
        /// </summary>
        public static AlignmentDesignTask AddAlignment(GeneralDesignTask task, Alignment alignment)
        {
            var alignmentTask = new AlignmentDesignTask(alignment) { Name = alignment.Name };
            QuadriModel.GeneralDesignTasks.ChildTasks.Add(alignmentTask);
            // The feature only carries an empty design curve; the alignment itself comes with the
            // task.
            AddFeature(alignmentTask, alignment.Name, new NDAPI_DesignCurve());
            task.CalculationBasisQuery.SelectedTasks.Add(alignmentTask);
            return alignmentTask;
        }

        /// <summary>
        /// Solves the components in one document, in the order given.
        /// </summary>
        public static GH_Document Solve(params GH_Component[] components)
        {
            var document = new GH_Document();
            foreach (var component in components)
            {
                document.AddObject(component, false);
            }
            document.NewSolution(false);
            return document;
        }

        public static void Feed(GH_Component component, int input, params object[] values)
        {
            // Persistent data stands in for a value typed into an input that has no source.
            component.Params.Input[input].SetPersistentData(values);
        }

        public static void Connect(GH_Component from, int output, GH_Component to, int input)
        {
            to.Params.Input[input].AddSource(from.Params.Output[output]);
        }

        public static List<object> Output(GH_Component component, int output = 0)
        {
            return component.Params.Output[output].VolatileData;
        }

        public static List<T> Output<T>(GH_Component component, int output = 0)
        {
            return Output(component, output).Cast<T>().ToList();
        }

        public static IList<string> Errors(GH_Component component)
        {
            return component.RuntimeMessages(GH_RuntimeMessageLevel.Error);
        }

        public static IList<string> Warnings(GH_Component component)
        {
            return component.RuntimeMessages(GH_RuntimeMessageLevel.Warning);
        }

        public static List<KeyValuePair<string, string>> Properties(params string[] keysAndValues)
        {
            var properties = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                properties.Add(new KeyValuePair<string, string>(keysAndValues[i], keysAndValues[i + 1]));
            }
            return properties;
        }

        /// <summary>
        /// Points as "x,y,z x,y,z ...", rounded, to compare coordinates in one assert.
        /// </summary>
        public static string Xyz(IEnumerable<NDAPI_Point> points)
        {
            // Values under 1e-9 print as 0, so rounding noise and negative zero compare equal to
            // "0".
            string F(double v) => (Math.Abs(v) < 1e-9 ? 0 : v).ToString("0.######", CultureInfo.InvariantCulture);
            return string.Join(" ", points.Select(p => F(p.X) + "," + F(p.Y) + "," + F(p.Z)));
        }

        /// <summary>
        /// An image file in the temporary folder; only its existence matters.
        /// </summary>
        public static string ImageFile()
        {
            // A new name on each call, so tests never share a file.
            string path = Path.Combine(Path.GetTempPath(), "qgc-" + Guid.NewGuid().ToString("N") + ".png");
            // Four bytes are written, not a whole image.
            File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            return path;
        }

        /// <summary>
        /// The features that the Feature Selector gives for a design task.
        /// </summary>
        public static List<QuadriFeature> SelectFeatures(GeneralDesignTask task, params object[] propertyNames)
        {
            var selector = new comp_QuadriTaskFeatureSelector();
            Feed(selector, 0, new QuadriDesignTask(task));
            // The property names input is fed only when names are given; otherwise it stays empty.
            if (propertyNames.Length > 0)
            {
                Feed(selector, 1, propertyNames);
            }
            Solve(selector);
            return Output<QuadriFeature>(selector);
        }
    }
}
