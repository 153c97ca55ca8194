/*
 * Fetches the features and tasks of a Quadri design task into Grasshopper. SolveInstance takes the
 * first design task and an optional list of property expressions, trims them and drops blanks,
 * and, if translation is on, turns names into ids and back so the connected panel shows the
 * round-tripped text. It then calls QuadriInquire.ImportTaskFeaturesAndAlignments and splits the
 * result: TASK and DESIGNTASK entries go to output 1, everything else to output 0. The cached name
 * and id expression lists survive saving and reopening the document through Write and Read.
 */
using System;
using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Grasshopper.Kernel.Types;
using Vianova.Novapoint.Service.Geometry;
using Grasshopper.Kernel.Special;

namespace Quadri_Grasshopper_Connector
{
    public class comp_QuadriTaskFeatureSelector : GH_Component
    {
        /// <summary>
        /// When set, expressions are translated from names to ids and back before import; when
        /// clear, the cleaned expressions pass straight to the import and both cached lists are
        /// emptied.
        /// </summary>
        private bool doLanguageTranslation;//this is for turning in/out the functionality on translation from name to id, for debugging, not supposed to be an usr visible feature switch

        private QuadriInquire quadriIq = new QuadriInquire();

        /// <summary>
        /// Reused on every solve and emptied at the start, so tasks from an earlier solve never
        /// count as input.
        /// </summary>
        private List<QuadriDesignTask> inputTaskList = new List<QuadriDesignTask>();
        /// <summary>
        /// Last cleaned name expressions seen, paired index by index with their id translations in
        /// the next field; TransformNameToId runs again only when the input differs from this
        /// baseline.
        /// </summary>
        private List<string> _persistentNamePropertyExprList = new List<string>();
        private List<string> _persistentIdPropertyExprList = new List<string>();

        /// <summary>
        /// Replaced by the import's out parameter, then split into the two lists below, which feed
        /// the Features and Task outputs.
        /// </summary>
        private List<CalcBasisObject> outputlist = new List<CalcBasisObject>();
        private List<CalcBasisObject> outputlist_features = new List<CalcBasisObject>();
        private List<CalcBasisObject> outputlist_tasks = new List<CalcBasisObject>();
        /// <summary>
        /// Gates the import call; when false, the cleared outputlist stays empty and neither output
        /// is set.
        /// </summary>
        private bool refreshflag = true;

        /// <summary>
        /// Initializes a new instance of the comp_QuadriTaskFeatureSelector class.
        /// </summary>
        public comp_QuadriTaskFeatureSelector()
          : base(strComp.FeatureSelector, strComp.FeatureSelector, strComp.FeatureSelector_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Features)
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(
                strParam.DesignTask, strParam.DesignTask_short, strParam.DesignTask_desc, GH_ParamAccess.list);

            int createdIndex = pManager.AddGenericParameter(
                strParam.PropertiesInput, strParam.PropertyInput_short, strParam.PropertyInput_desc, GH_ParamAccess.list);
            // Optional, so with nothing connected the expression list is empty and the import runs
            // with no property expressions.
            pManager[createdIndex].Optional = true;

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                strParam.Features, strParam.Features_short, strParam.Features_desc, GH_ParamAccess.list);
            pManager.AddGenericParameter(
                strParam.Task, strParam.Task_short, strParam.Task_desc, GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Only the first call in a solution does work; if the input data makes Grasshopper
            // call SolveInstance several times, the later calls return and set no outputs.
            if (RunCount > 1)
            {
                return;
            }

            //make the automatic version number check message popup appear immediately.
            TaskConnectionManager.VersionNumberCheckFlag(false);

            inputTaskList.Clear(); //Clear the list

            Cursor.Current = Cursors.WaitCursor;

            // clear old data
            outputlist.Clear();
            outputlist_features.Clear();
            outputlist_tasks.Clear();
            var nameInputPropertyExprList = new List<string>();
            var updatedPropertyExprList = new List<string>();

            // Get Input
            if (!DA.GetDataList(0, inputTaskList)) // Return nothing if invalid
            {
                return;
            }

            // An input that yields no tasks is reported as an error instead of ending with empty
            // outputs and no message.
            if (inputTaskList.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input task list is empty.");
                return;
            }

            if (inputTaskList.Count > 1)
            {
                // Blank level makes this an informational note; solving continues with
                // inputTaskList[0].
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "When giving multiple Design Tasks as input, only the first task will be handled.");
            }

            // The return value is ignored because this input is optional; an empty list is valid.
            DA.GetDataList(1, nameInputPropertyExprList);

            Cursor.Current = Cursors.WaitCursor;
            // Processes pending window messages so the wait cursor appears before the import
            // blocks the UI thread.
            Application.DoEvents();

            //main part of the getter
            QuadriDesignTask task = inputTaskList[0];

            // Cleaning before the comparison means whitespace-only edits in the panel do not count
            // as a change.
            CleanupNamePropertyExpr(nameInputPropertyExprList);

            if (doLanguageTranslation)
            {
                //convert name into id
                if (IsNamePropertyExprListChanged(nameInputPropertyExprList))
                {
                    // The cleaned list becomes the new baseline, and its id translation is cached
                    // beside it.
                    _persistentNamePropertyExprList = nameInputPropertyExprList;
                    _persistentIdPropertyExprList = TransformNameToId(task.NTCDesignTask, nameInputPropertyExprList);
                }

                // Runs whenever a cached translation exists, even if the input did not change, so
                // the panel is kept in step with the current task's attribute names.
                if (_persistentIdPropertyExprList.Count > 0)
                {
                    //convert id back into name and update UI input properties list
                    updatedPropertyExprList = TransformIdToName(task.NTCDesignTask, _persistentIdPropertyExprList);
                    // Writes the names back only when they differ from the panel text, so an
                    // unchanged panel is left alone.
                    SetPropertyExprBackToInputPanelIfNeed(updatedPropertyExprList);

                    //re-write the property expr list history to sync with the panel in the case that the language is different
                    UpdatePersistentNamePropertyExprListIfNeed(updatedPropertyExprList);
                }
            }
            else 
            {
                //when translation is off
                _persistentIdPropertyExprList.Clear();
                _persistentNamePropertyExprList.Clear();
                // Without translation the trimmed names themselves go to the import.
                updatedPropertyExprList = nameInputPropertyExprList;
            }

            if (refreshflag)
            {
                var logList = new List<String>();
                bool importSucceeded = false;

                try
                {
                    // Both out parameters are assigned by the call; an exception is turned into
                    // one error message and ends the solve with outputs unset.
                    importSucceeded = quadriIq.ImportTaskFeaturesAndAlignments(task, updatedPropertyExprList, out outputlist, out logList);
                }
                catch (Exception e)
                {
                    AddRuntimeMessage(
                        GH_RuntimeMessageLevel.Error,
                        "Unexpected error when fetching features from Design Task. \nError message: " + e.Message);
                    return;
                }
                // Each log entry becomes a warning, and a failed import ends the solve only when
                // the log has entries; with an empty log, solving continues to the split below.
                if (logList.Count != 0)
                {
                    foreach (String message in logList)
                    {
                        AddRuntimeMessage(
                          GH_RuntimeMessageLevel.Warning, message);
                    } //for error log messages, add a runtime message only 
                    if (!importSucceeded)
                    {
                        return;
                    } //if the alignment is missing: cancel feature extraction
                }
            }

            // Example: a result of one DESIGNTASK entry and two other entries gives one item on
            // the Task output and two on the Features output.
            outputlist.ForEach(e =>
            {
                if (e.QuadriType == QuadriType.TASK || e.QuadriType == QuadriType.DESIGNTASK)
                {
                    outputlist_tasks.Add(e);
                }
                else
                {
                    outputlist_features.Add(e);
                }
            });

            // When the import returns nothing, both outputs are left unset.
            if (outputlist.Count > 0)
            {
                DA.SetDataList(0, outputlist_features); //put it to outputs
                DA.SetDataList(1, outputlist_tasks);
            }

            Cursor.Current = Cursors.Arrow;
        }

        /// <summary>
        /// Builds the name-to-id dictionary from the task's CalculationBasisQuery once and converts
        /// each expression with it; the result has the same length and order as the input, which
        /// keeps the two cached lists paired by index.
        /// </summary>
        private static List<String> TransformNameToId(GeneralDesignTask task, List<String> namePropertyExprList)
        {
            List<String> idPropertyExprList = new List<String>();

            // convert from name to id
            Dictionary<string, string> dict = QuadriInquire.GetAttributeNameIdDictForQuery(task.CalculationBasisQuery);
            foreach (String namePropertyExpr in namePropertyExprList)
            {
                String idPropertyExpr = PropertyExprHelper.TransformNameToId(namePropertyExpr, dict);
                idPropertyExprList.Add(idPropertyExpr);
            }

            return idPropertyExprList;
        }

        /// <summary>
        /// Inverts the same name-to-id dictionary with ToAttributeIdNameDict and converts each id
        /// expression back, again keeping length and order.
        /// </summary>
        private static List<String> TransformIdToName(GeneralDesignTask task, List<String> idPropertyExprList)
        {
            List<String> namePropertyExprList = new List<String>();

            Dictionary<string, string> dictReverse = PropertyExprHelper.ToAttributeIdNameDict(
                QuadriInquire.GetAttributeNameIdDictForQuery(task.CalculationBasisQuery));
            foreach (var idPropertyExpr in idPropertyExprList)
            {
                String namePropertyExpr = PropertyExprHelper.TransformIdToName(idPropertyExpr, dictReverse);
                namePropertyExprList.Add(namePropertyExpr);
            }

            return namePropertyExprList;
        }

        /// <summary>
        /// The comparison is order-sensitive: the same expressions in a different order count as a
        /// change and trigger a new translation.
        /// </summary>
        private bool IsNamePropertyExprListChanged(List<String> namePropertyExprList)
        {
            if (_persistentNamePropertyExprList.Count != namePropertyExprList.Count)
            {
                return true;
            }

            for (int index = 0; index < _persistentNamePropertyExprList.Count; ++index)
            {
                if (_persistentNamePropertyExprList[index] != namePropertyExprList[index])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Edits the caller's list in place: first trims every entry, then removes empty ones.
        /// Example: [" a ", "   ", "b"] becomes ["a", "b"].
        /// </summary>
        private void CleanupNamePropertyExpr(List<String> namePropertyExprList)
        {
            for (int index = 0; index < namePropertyExprList.Count; ++index)
            {
                String expr = namePropertyExprList[index];
                expr = expr.Trim();
                namePropertyExprList[index] = expr;
            }

            // remove empty strings
            for (int index = namePropertyExprList.Count - 1; index >= 0; --index)
            {
                if (String.IsNullOrEmpty(namePropertyExprList[index]))
                {
                    namePropertyExprList.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Acts only when the property input's first source is a GH_Panel; other sources and extra
        /// sources are not touched.
        /// </summary>
        private void SetPropertyExprBackToInputPanelIfNeed(List<String> newPropertyExprList)
        {
            // set back to the panel string
            if (this.Params.Input.Count > 1 && this.Params.Input[1].Sources.Count > 0)
            {
                GH_Panel panel = this.Params.Input[1].Sources[0] as GH_Panel;
                if (panel != null)
                {
                    String currentPropertyExpr = panel.UserText;
                    // One expression per line, matching how a multi-line panel text is read in as
                    // a list.
                    String newPropertyExpr = string.Join(Environment.NewLine, newPropertyExprList);
                    if (currentPropertyExpr != newPropertyExpr)
                    {
                        GH_Document doc = this.OnPingDocument();
                        bool previousEnabled = doc.EventServer.Enabled;

                        // Events are switched off so setting the panel text does not start a new
                        // solution while this one runs; the previous state is restored afterwards.
                        doc.EventServer.Enabled = false; // disable event handling
                        panel.SetUserText(newPropertyExpr);
                        doc.EventServer.Enabled = previousEnabled; // restore it
                        // Marks the document as changed so the new panel text is kept on save.
                        doc.Modified();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the round-tripped names as the new baseline when they differ, so the next solve
        /// compares the input against the text now in the panel rather than against the old
        /// wording.
        /// </summary>
        private void UpdatePersistentNamePropertyExprListIfNeed(List<String> convertedPropertyExprList)
        {
            String currentPropertyExpr = string.Join(Environment.NewLine, convertedPropertyExprList);
            String newPropertyExpr = string.Join(Environment.NewLine, _persistentNamePropertyExprList);
            if (currentPropertyExpr != newPropertyExpr)
            {
                _persistentNamePropertyExprList = convertedPropertyExprList;
            }
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Quadri_Feature_Selector_24x24; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            get { return new System.Guid("9FB57645-440C-4447-AA38-F694B217AE73"); }
        }

        /// <summary>
        /// Each list is stored as its own chunk with a Count and keys Item0 to ItemN-1; for
        /// example, two expressions give Count 2, Item0 and Item1. The base call then writes the
        /// component's standard data.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            var nameListChunk = writer.CreateChunk("_persistentNamePropertyExprList");
            nameListChunk.SetInt32("Count", _persistentNamePropertyExprList.Count);
            int index = 0;
            foreach (var item in _persistentNamePropertyExprList)
            {
                nameListChunk.SetString(string.Format("Item{0}", index), item);
                index++;
            }

            var idListChunk = writer.CreateChunk("_persistentIdPropertyExprList");
            idListChunk.SetInt32("Count", _persistentIdPropertyExprList.Count);
            index = 0;
            foreach (var item in _persistentIdPropertyExprList)
            {
                idListChunk.SetString(string.Format("Item{0}", index), item);
                index++;
            }

            return base.Write(writer);
        }

        /// <summary>
        /// Chunk names and keys must match Write exactly. If a chunk is absent, its list keeps its
        /// current contents; if present, the list is cleared and refilled in the stored order.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var nameListChunk = reader.FindChunk("_persistentNamePropertyExprList");
            if (nameListChunk != null)
            {
                _persistentNamePropertyExprList.Clear();
                var count = nameListChunk.GetInt32("Count");
                for (int index = 0; index < count; ++index)
                {
                    String item = nameListChunk.GetString(string.Format("Item{0}", index));
                    _persistentNamePropertyExprList.Add(item);
                }
            }

            var idListChunk = reader.FindChunk("_persistentIdPropertyExprList");
            if (idListChunk != null)
            {
                _persistentIdPropertyExprList.Clear();
                var count = idListChunk.GetInt32("Count");
                for (int index = 0; index < count; ++index)
                {
                    String item = idListChunk.GetString(string.Format("Item{0}", index));
                    _persistentIdPropertyExprList.Add(item);
                }
            }
            return base.Read(reader);
        }
    }
}
