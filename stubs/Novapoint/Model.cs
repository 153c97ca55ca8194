// Stand-in for Novapoint/Quadri (task connector API): the one in-memory Quadri model, the connection manager and sessions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vianova.Novapoint.NDAPI;

namespace Novapoint.Service.TaskConnector
{
    /// <summary>
    /// The Quadri model open in Novapoint. Tests and the host example open it and fill its task trees.
    /// </summary>
    public static class QuadriModel
    {
        public static bool IsOpen { get; private set; }
        public static Task GeneralDesignTasks { get; private set; } = new Task();
        public static Task ProductControlTasks { get; private set; } = new Task();
        public static Version QuadriVersion { get; set; } = new Version(22, 0);
        public static List<KeyValuePair<string, string>> RegisteredTemplates { get; } = new List<KeyValuePair<string, string>>();
        public static bool ConversionRuleEditorShown { get; set; }

        /// <summary>
        /// Opens a new, empty model.
        /// </summary>
        public static void Open()
        {
            GeneralDesignTasks = new Task { Name = "General Design Tasks" };
            ProductControlTasks = new Task { Name = "Product Control Tasks" };
            RegisteredTemplates.Clear();
            ConversionRuleEditorShown = false;
            IsOpen = true;
        }

        public static void Close()
        {
            IsOpen = false;
        }

        internal static IEnumerable<Task> AllTasks()
        {
            return Descendants(GeneralDesignTasks).Concat(Descendants(ProductControlTasks));
        }

        private static IEnumerable<Task> Descendants(Task task)
        {
            yield return task;
            foreach (var child in task.ChildTasks)
            {
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }

    public static class TaskConnectionManager
    {
        private static void CheckOpen()
        {
            if (!QuadriModel.IsOpen)
            {
                throw new InvalidOperationException("No Quadri model is open.");
            }
        }

        public static Task GetGeneralDesignTasks(string externalSystemTag, bool refresh)
        {
            CheckOpen();
            return QuadriModel.GeneralDesignTasks;
        }

        public static Task GetTasks(DCM_NDAPI.TaskCategories category, bool refresh)
        {
            CheckOpen();
            return QuadriModel.ProductControlTasks;
        }

        public static Task GetTaskByGUID(Guid guid)
        {
            CheckOpen();
            return QuadriModel.AllTasks().FirstOrDefault(t => t.GUID == guid);
        }

        public static void VersionNumber(out Version quadriVersion, out Version sdkVersion)
        {
            CheckOpen();
            quadriVersion = QuadriModel.QuadriVersion;
            sdkVersion = new Version(1, 0);
        }

        public static void VersionNumberCheckFlag(bool check)
        {
            CheckOpen();
        }

        public static void RegisterGeneralDesignTaskTemplate(string group, string name, string folder)
        {
            CheckOpen();
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException("Template folder does not exist: " + folder);
            }
            QuadriModel.RegisteredTemplates.Add(new KeyValuePair<string, string>(name, folder));
        }
    }

    /// <summary>
    /// A write session on one task.
    /// </summary>
    public class Session
    {
        private Task task;

        internal bool IsStartedOn(Task target)
        {
            return task != null && task == target;
        }

        public void StartSession(Task target)
        {
            task = target;
        }

        public void EndSession()
        {
            task = null;
        }

        /// <summary>
        /// Quadri's own window; here it only records that it was asked for.
        /// </summary>
        public void ShowConversionRuleEditor()
        {
            QuadriModel.ConversionRuleEditorShown = true;
        }
    }
}
