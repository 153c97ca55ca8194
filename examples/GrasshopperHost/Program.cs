/*
 * Runs the plug-in in a console host: it parses the arguments as points, loads
 * Quadri_Grasshopper_Connector.dll from beside the executable, prints its components, builds a
 * Quadri model with two design tasks and wires six components into one GH_Document. It solves
 * twice. The first solve fills the Design Task Selector's output so the two task inputs can be
 * picked from it. The second runs the export and the selectors, and then the points read back and
 * all runtime messages are printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Rhino.Geometry;

namespace GrasshopperHost
{
    /// <summary>
    /// Does the host's part: loads the plug-in as Grasshopper does, opens a stand-in Quadri model and solves one definition.
    /// Usage: GrasshopperHost.exe x,y,z [x,y,z ...]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // "1.5,0,-2" becomes Point3d(1.5, 0, -2); a malformed argument throws, and no
            // arguments leave the list empty, which gives exit code 1.
            var points = args.Select(ParsePoint).ToList();
            if (points.Count == 0)
            {
                Console.WriteLine("Usage: GrasshopperHost.exe x,y,z [x,y,z ...]");
                return 1;
            }

            // Load the plug-in: its GH_AssemblyInfo and every public component with a parameterless constructor.
            var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Quadri_Grasshopper_Connector.dll"));
            var info = (GH_AssemblyInfo)Activator.CreateInstance(plugin.GetTypes().First(t => t.IsSubclassOf(typeof(GH_AssemblyInfo))));
            Console.WriteLine($"Plug-in: {info.Name} ({info.Description})");
            // Only public, concrete GH_Component subclasses with a parameterless constructor are
            // made, sorted on category, subcategory and name joined with no separator.
            var components = plugin.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(GH_Component)) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (GH_Component)Activator.CreateInstance(t))
                .OrderBy(c => c.Category + c.SubCategory + c.Name)
                .ToList();
            foreach (var component in components)
            {
                Console.WriteLine($"  {component.Category} / {component.SubCategory} / {component.Name}");
            }

            // A Quadri model with two Rhino-tagged design tasks: one to export into, one whose calculation basis is the first.
            QuadriModel.Open();
            var exportTask = new GeneralDesignTask { Name = "Rhino export" };
            var readTask = new GeneralDesignTask { Name = "Rhino import" };
            exportTask.SetProperty("EXTERNAL_SYSTEM_TAG", "Rhino");
            readTask.SetProperty("EXTERNAL_SYSTEM_TAG", "Rhino");
            // Both tasks join the model before any solve, so they exist when the Design Task
            // Selector first runs.
            readTask.CalculationBasisQuery.SelectedTasks.Add(exportTask);
            QuadriModel.GeneralDesignTasks.ChildTasks.Add(exportTask);
            QuadriModel.GeneralDesignTasks.ChildTasks.Add(readTask);

            GH_Component Find(string name) => components.First(c => c.Name == name);
            var taskSelector = Find("Quadri Design Task Selector");
            var properties = Find("Construct Quadri Export Properties");
            var constructPoint = Find("Construct Quadri Point");
            var export = Find("Export Quadri Geometry");
            var featureSelector = Find("Quadri Feature Selector");
            var pointSelector = Find("Quadri Point Selector");

            var document = new GH_Document();
            // The GH_Document here solves in the order added, so each component comes before those
            // fed by its outputs, and the export runs before the feature selector.
            foreach (var component in new[] { taskSelector, properties, constructPoint, export, featureSelector, pointSelector })
            {
                document.AddObject(component, false);
            }
            properties.Params.Input[0].SetPersistentData("Host point");
            constructPoint.Params.Input[0].SetPersistentData(points.Cast<object>().ToArray());
            constructPoint.Params.Input[1].AddSource(properties.Params.Output[0]);
            export.Params.Input[1].AddSource(constructPoint.Params.Output[0]);
            export.Params.Input[2].SetPersistentData(true);
            pointSelector.Params.Input[0].AddSource(featureSelector.Params.Output[0]);

            // The Design Task Selector lists the tasks; pick each by name, as a List Item would, then solve the definition.
            document.NewSolution(false);
            // Takes the first item whose text ends in ";" plus the name, which tells "Rhino
            // export" from "Rhino import"; no match throws.
            object PickTask(string name) => taskSelector.Params.Output[0].VolatileData.First(t => t.ToString().EndsWith(";" + name));
            export.Params.Input[0].SetPersistentData(PickTask(exportTask.Name));
            featureSelector.Params.Input[0].SetPersistentData(PickTask(readTask.Name));
            document.NewSolution(false);

            Console.WriteLine("Points read back from the Quadri model:");
            // Each item is cast to Point3d, so an item of another type throws.
            foreach (Point3d point in pointSelector.Params.Output[0].VolatileData)
            {
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0},{1},{2}", point.X, point.Y, point.Z));
            }
            // Components clear their messages at the start of each solve, so only those of the
            // last solve are printed.
            foreach (var component in document.Objects)
            {
                foreach (GH_RuntimeMessageLevel level in Enum.GetValues(typeof(GH_RuntimeMessageLevel)))
                {
                    foreach (var message in component.RuntimeMessages(level))
                    {
                        Console.WriteLine($"{component.Name} [{level}]: {message}");
                    }
                }
            }
            return 0;
        }

        private static Point3d ParsePoint(string text)
        {
            var xyz = text.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            // Values past the third are ignored; fewer than three throws IndexOutOfRangeException,
            // and a non-number in invariant form throws FormatException.
            return new Point3d(xyz[0], xyz[1], xyz[2]);
        }
    }
}
