/*
 * Sends a list of Quadri geometry objects into exactly one design task of the open Quadri model
 * and has no outputs. SolveInstance reads the task list, the geometry list, the Update toggle and
 * an optional toggle for editing conversion rules. It rejects any task count other than one and
 * drops null geometries with a warning. It also refuses a task whose reservation status is Locked.
 * Calculation.PerformExport runs only while Update is true, and when it fails its feedback message
 * is shown as an error.
 */
using Grasshopper.Kernel;
using Novapoint.Service;
using Novapoint.Service.TaskConnector;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Quadri_Grasshopper_Connector
{
    public class compFunc_ExportGeometryToQuadri : GH_Component
    {
        QuadriDesignTask inputTask;
        bool showConversionRules;
        /// <summary>
        /// Readonly, so the same list object is cleared and refilled on each solve rather than
        /// replaced.
        /// </summary>
        readonly List<QuadriDesignTask> inputTaskList = new List<QuadriDesignTask>();

        List<QuadriObjectCommon> inputList = new List<QuadriObjectCommon>();

        bool updateContinuously = true;

        public compFunc_ExportGeometryToQuadri() : base(strComp.ExportBrep, strComp.ExportBrep, strComp.ExportBrep_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Export) { }

        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter(strParam.DesignTask, strParam.DesignTask_short, strParam.DesignTask_desc, GH_ParamAccess.list);
            pManager.AddGenericParameter(strParam.QuadriGeometry, strParam.QuadriGeometry_short, strParam.QuadriGeometry_desc, GH_ParamAccess.list);
            // This input has no default value, so with no data on it the solve returns before any
            // export.
            pManager.AddBooleanParameter("Update", "U", "Set 'false' to disable continuous update of export into the Quadri model.", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Edit Conversion Rules", "E", "Set 'true' to edit conversion rules upon export.", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        protected override void SolveInstance(IGH_DataAccess DA) {
            TaskConnectionManager.VersionNumberCheckFlag(false);
            inputTaskList.Clear();
            inputList.Clear();
            
            if (!DA.GetDataList(0, inputTaskList)) { return; }

            if (!DA.GetDataList(1, inputList)) { return; }

            if (!DA.GetData(2, ref updateContinuously)) { return; }

            // This input is optional: when it has no data the flag is set to false and the solve
            // continues.
            if (!DA.GetData(3, ref showConversionRules)) { showConversionRules = false; }

            TaskConnectionManager.VersionNumberCheckFlag(false);

            // The check fails for any count other than one, so exactly one task must arrive.
            if (inputTaskList.Count != 1) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"More than one Design Task provided as input. There can only be one target Design Task for the Quadri Export.");
                return;
            }

            inputTask = inputTaskList[0];

            if (inputList == null) { return; } 
            // Nulls are filtered into a new list, and the export goes ahead with the remaining
            // objects.
            if(!inputList.TrueForAll(e => e != null)) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "One or more input geometries are null.");
                inputList = inputList.Where(e => e != null).ToList();
            }
                

            // A null task or null NTCDesignTask also passes this test, because null is not Locked;
            // the null check just below then ends the solve without a message.
            if (inputTask?.NTCDesignTask?.Status != Vianova.Novapoint.Service.TaskType.ReservationStatus.Locked) {
                QuadriDesignTask targetTask = inputTask;
                if ( targetTask?.NTCDesignTask is null) { return; }

                string feedbackMessage;
                // Because of short-circuiting, PerformExport is not called at all when Update is
                // false, and nothing is reported. targetTask is passed by ref, so the export may
                // reassign the local variable, but the inputTask field is left as it was.
                if (updateContinuously && !Calculation.PerformExport(inputList, showConversionRules, ref targetTask, out feedbackMessage)) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, feedbackMessage);
                    return;
                }
            } else {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Design Task is locked. Unable to perform export.");
                return;
            }
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Export_Quadri_Geometry_24x24;

        public override Guid ComponentGuid => new Guid("824f93c9-bf30-411a-8bf3-94fd9bccd475");
    }
}
