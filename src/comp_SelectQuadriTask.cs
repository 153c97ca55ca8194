/*
 * Lists the tagged design tasks in the open Quadri model as Grasshopper output. On every solve it
 * imports a template into the Quadri document and then asks a QuadriInquire instance for the
 * tasks. A refresh can come from the boolean input or from the component's context-menu item.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Novapoint.Service.TaskConnector;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;

namespace Quadri_Grasshopper_Connector
{
    public class comp_SelectQuadriTask : GH_Component
    {
        /// <summary>
        /// One inquiry object is kept for the component's lifetime and reused on every solve.
        /// </summary>
        private QuadriInquire taskInq = new QuadriInquire();
        private QuadriTemplateImporter templateImporter;
        /// <summary>
        /// Receives the refresh input; changing that input makes Grasshopper rerun SolveInstance.
        /// </summary>
        private bool _taskToggle;
        /// <summary>
        /// Filled by reference by GetDesignTasksWithTag and sent to the output.
        /// </summary>
        private List<QuadriDesignTask> TaskList = new List<QuadriDesignTask>();

        public comp_SelectQuadriTask() : base(strComp.DesignTaskSelector, strComp.DesignTaskSelector, strComp.DesignTaskSelector_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Features) { }
        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter(strParam.RefreshToggle, strParam.RefreshToggle_short, strParam.RefreshToggle_desc, GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.DesignTask, strParam.DesignTask_short, strParam.DesignTask_desc, GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            TaskConnectionManager.VersionNumberCheckFlag(false);

            // Reset
            DA.GetData(0, ref _taskToggle);
            // A new importer is made on each solve, so WarningMessage reflects only this import.
            templateImporter = new QuadriTemplateImporter();
            // Cleared before the inquiry so tasks from an earlier solve are not listed twice.
            TaskList.Clear();

            // Importing template in Quadri Document
            if (!templateImporter.ImportTemplate()) // Method located in "QuadriTemplateImporter.cs"
            {
                // A failed import is reported at Blank level, and the task lookup still runs.
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, templateImporter.WarningMessage);
            }

            // Get Reference Design Tasks
            bool Success = taskInq.GetDesignTasksWithTag(ref TaskList);
            // Placed before the success check, so the cursor is reset on failure as well.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;  // Added to turn off the busy cursor
            if (!Success)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unexpected error when retrieving Design Tasks from the Quadri model.");
                // On failure, the output is left unset.
                return;
            }

            // Set Output
            DA.SetDataList(0, TaskList);
        }
        // Menu item to refresh the Design Task list
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            // Forces a full recompute, which reimports the template and reloads the tasks without
            // changing the toggle.
            Menu_AppendItem(menu, "Update Design Task list and contents.", (_, __) => ExpireSolution(true));
        }

        protected override Bitmap Icon => Properties.Resources.Quadri_Design_Task_Selector_24x24;

        public override Guid ComponentGuid => new Guid("216cdc2e-2d6a-4830-a6e2-36be1d6ba75a");
    }
}
