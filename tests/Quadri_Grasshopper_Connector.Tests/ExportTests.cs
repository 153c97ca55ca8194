/*
 * Drives the export component through small Grasshopper graphs built with TestHost, then inspects
 * the target design task's result features. Construct components feed points, line strings,
 * textures and property lists into export input 1; input 0 takes the design tasks, input 2 the
 * update flag and input 3 the request to edit conversion rules. The tests check several
 * behaviours: earlier features are replaced, model units are converted to meters, names and extra
 * properties are carried, a texture gets its file URI, the update and edit inputs are followed,
 * and the export refuses two target tasks or a locked task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Novapoint.Service.TaskConnector;
using Rhino;
using Rhino.Geometry;
using Vianova.Novapoint.Service.Geometry;
using Vianova.Novapoint.Service.TaskType;
using Xunit;

namespace Quadri_Grasshopper_Connector.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Feeds the points to input 0 and a NAME property list to input 1, returning the component
        /// unsolved so the caller can wire and solve it.
        /// </summary>
        private static comp_ConstructNDAPI_Point Points(string name, params Point3d[] points)
        {
            var component = new comp_ConstructNDAPI_Point();
            TestHost.Feed(component, 0, points);
            TestHost.Feed(component, 1, TestHost.Properties("NAME", name));
            return component;
        }

        /// <summary>
        /// Update defaults to true so most callers export; input 1 is left free for geometry
        /// connections.
        /// </summary>
        private static compFunc_ExportGeometryToQuadri Export(object[] tasks, bool update = true)
        {
            var export = new compFunc_ExportGeometryToQuadri();
            TestHost.Feed(export, 0, tasks);
            TestHost.Feed(export, 2, update);
            return export;
        }

        /// <summary>
        /// Single throws unless a feature has exactly one NAME attribute, so every exported feature
        /// is expected to carry one.
        /// </summary>
        private static string Name(Feature feature)
        {
            return feature.Attributes.Single(a => a.Key == "NAME").Value;
        }

        [Fact]
        public void ExportPutsTheGeometryInTheDesignTaskInPlaceOfTheEarlierExport()
        {
            // Millimeters makes every expected coordinate the input divided by 1000: (1000,0,0)
            // becomes 1,0,0 and (2000,0,500) becomes 2,0,0.5.
            TestHost.OpenModel(UnitSystem.Millimeters);
            var task = TestHost.AddDesignTask("Export");
            // This earlier feature must be gone after export, since only the three new names are
            // expected.
            TestHost.AddFeature(task, "Earlier", new NDAPI_Point(0, 0, 0));
            var properties = new Comp_ConstructExportProperties();
            TestHost.Feed(properties, 0, "Kerb");
            TestHost.Feed(properties, 1, "Granite");
            var points = new comp_ConstructNDAPI_Point();
            TestHost.Feed(points, 0, new Point3d(1000, 0, 0), new Point3d(2000, 0, 500));
            // The property component drives the points' property input, so both points get NAME
            // Kerb and MATERIAL Granite.
            TestHost.Connect(properties, 0, points, 1);
            var line = new comp_ConstructNDAPI_Linestring();
            TestHost.Feed(line, 0, new Point3d(0, 0, 0), new Point3d(0, 3000, 0));
            TestHost.Feed(line, 1, TestHost.Properties("NAME", "Edge"));
            var export = Export(new object[] { new QuadriDesignTask(task) });
            TestHost.Connect(points, 0, export, 1);
            TestHost.Connect(line, 0, export, 1);
            var document = TestHost.Solve(properties, points, line, export);
            // A second solution pass on the same document; the counts below still hold afterwards,
            // so the task must not end up with duplicate features.
            document.NewSolution(false);

            Assert.Empty(TestHost.Errors(export));
            var features = task.ResultFeatures;
            Assert.Equal(new[] { "Kerb", "Kerb", "Edge" }, features.Select(Name));
            Assert.Equal("1,0,0 2,0,0.5", TestHost.Xyz(features.Take(2).Select(f => (NDAPI_Point)f.Geometry)));
            Assert.Equal("0,0,0 0,3,0", TestHost.Xyz(((NDAPI_LineString)features[2].Geometry).Points));
            Assert.All(features.Take(2), f => Assert.Contains(new KeyValuePair<string, string>("MATERIAL", "Granite"), f.Attributes));
            // Three distinct ids means each exported feature gets its own id.
            Assert.Equal(3, features.Select(f => f.Id).Distinct().Count());
            // Input 3 was never set, so the conversion rule editor stays hidden.
            Assert.False(QuadriModel.ConversionRuleEditorShown);
        }

        [Fact]
        public void ExportGivesATextureItsImageUri()
        {
            TestHost.OpenModel();
            var task = TestHost.AddDesignTask("Export");
            // The texture's input 0 takes the path of an image file that exists on disk.
            string image = TestHost.ImageFile();
            var texture = new comp_ConstructQuadriTexture();
            TestHost.Feed(texture, 0, image);
            // A 4 by 2 rectangle on the world XY plane at the origin; the expected vertexes below
            // are its corners in order, unscaled in this model.
            TestHost.Feed(texture, 1, new Rectangle3d(new Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)), 4, 2));
            TestHost.Feed(texture, 2, TestHost.Properties("NAME", "Photo"));
            var points = Points("Kerb", new Point3d(1, 1, 0));
            var export = Export(new object[] { new QuadriDesignTask(task) });
            TestHost.Connect(texture, 0, export, 1);
            TestHost.Connect(points, 0, export, 1);
            TestHost.Solve(texture, points, export);

            Assert.Empty(TestHost.Errors(export));
            // Kerb precedes Photo although the texture was connected first, so result order is not
            // simply connection order.
            Assert.Equal(new[] { "Kerb", "Photo" }, task.ResultFeatures.Select(Name));
            var surface = Assert.IsType<NDAPI_TinSurface>(task.ResultFeatures[1].Geometry);
            // The texture keeps the image as an absolute file URI built from the path.
            Assert.Equal(new Uri(image).AbsoluteUri, surface.Texture.Uri);
            Assert.Equal("0,0,0 4,0,0 4,2,0 0,2,0", TestHost.Xyz(surface.Vertexes));
        }

        [Fact]
        public void ExportFollowsItsUpdateAndEditConversionRulesInputs()
        {
            TestHost.OpenModel();
            var paused = TestHost.AddDesignTask("Paused");
            var edited = TestHost.AddDesignTask("Edited");
            var points = Points("Kerb", new Point3d(1, 1, 0));
            // With update false nothing is written and the editor is not shown.
            var pausedExport = Export(new object[] { new QuadriDesignTask(paused) }, update: false);
            TestHost.Connect(points, 0, pausedExport, 1);
            TestHost.Solve(points, pausedExport);
            Assert.Empty(paused.ResultFeatures);
            Assert.False(QuadriModel.ConversionRuleEditorShown);

            var editedExport = Export(new object[] { new QuadriDesignTask(edited) });
            // Input 3 set to true makes the export show the conversion rule editor, a flag the
            // test reads from QuadriModel.
            TestHost.Feed(editedExport, 3, true);
            TestHost.Connect(points, 0, editedExport, 1);
            TestHost.Solve(points, editedExport);
            // Asking for the editor does not stop the features from being written.
            Assert.Equal(new[] { "Kerb" }, edited.ResultFeatures.Select(Name));
            Assert.True(QuadriModel.ConversionRuleEditorShown);
        }

        [Fact]
        public void ExportRefusesTwoTasksAndALockedTask()
        {
            TestHost.OpenModel();
            var first = TestHost.AddDesignTask("First");
            var second = TestHost.AddDesignTask("Second");
            var locked = TestHost.AddDesignTask("Locked");
            TestHost.AddFeature(locked, "Kept", new NDAPI_Point(0, 0, 0));
            locked.Status = (ReservationStatus)3;
            var points = Points("Kerb", new Point3d(1, 1, 0));
            // Two tasks on one export input must be refused with an error, and neither task
            // receives features.
            var two = Export(new object[] { new QuadriDesignTask(first), new QuadriDesignTask(second) });
            TestHost.Connect(points, 0, two, 1);
            var toLocked = Export(new object[] { new QuadriDesignTask(locked) });
            TestHost.Connect(points, 0, toLocked, 1);
            // A task wrapping null produces no error on this export.
            var toNoTask = Export(new object[] { new QuadriDesignTask(null) });
            TestHost.Connect(points, 0, toNoTask, 1);
            TestHost.Solve(points, two, toLocked, toNoTask);

            Assert.Equal(new[] { "More than one Design Task provided as input. There can only be one target Design Task for the Quadri Export." }, TestHost.Errors(two));
            Assert.Equal(new[] { "Input Design Task is locked. Unable to perform export." }, TestHost.Errors(toLocked));
            Assert.Empty(TestHost.Errors(toNoTask));
            Assert.Empty(first.ResultFeatures);
            Assert.Empty(second.ResultFeatures);
            // The locked task still holds only its earlier feature, so a refused export leaves
            // existing features untouched.
            Assert.Equal(new[] { "Kept" }, locked.ResultFeatures.Select(f => f.Attributes.Single().Value));
        }
    }
}
