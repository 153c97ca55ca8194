/*
 * Queries the Quadri task model through Calculation and TaskConnectionManager for design tasks,
 * features and alignments. GetDesignTasksWithTag lists the leaf general design tasks of the Rhino
 * task tree, sorted by name, and FilterOutQuadriFeatures selects features of one type.
 * ImportTaskFeaturesAndAlignments sorts a task's features into three lists and then resolves
 * alignments. FindAlignmentsAmongCalcTasks collects alignments from alignment design tasks,
 * directly or through collection tasks, and GetSelectedAlignments matches alignment features to
 * those tasks' result features by parent id. Failures are mostly reported through bool returns and
 * error strings instead of exceptions.
 */
using Novapoint.Service.TaskConnector;
using System;
using System.Collections.Generic;
using System.Linq;

using Vianova.Novapoint.NDAPI;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriInquire
    {
        /// <summary>
        /// The caller's list is cleared first, so a false return leaves it empty. The method
        /// returns false when fetching the task tree throws or yields null.
        /// </summary>
        public bool GetDesignTasksWithTag(ref List<QuadriDesignTask> outputList)
        {
            outputList.Clear();

            Dictionary<string, KeyValuePair<string, Task>> leafGeneralTasks = new Dictionary<string, KeyValuePair<string, Task>>();
            string leafPath = "";

            Task rhinoTopTask;

            try
            {
                rhinoTopTask = Calculation.GetRhinoTasksTree();
            }
            catch
            {
                return false;
            }

            if (rhinoTopTask == null)
            {
                return false;
            }

            Calculation.GetLeafTasks(rhinoTopTask, ref leafGeneralTasks, ref leafPath);

            Dictionary<string, KeyValuePair<string, GeneralDesignTask>> filteredGeneralTasks = new Dictionary<string, KeyValuePair<string, GeneralDesignTask>>();

            foreach (var genTask in leafGeneralTasks)
            {
                // Only leaf tasks that are GeneralDesignTask instances are kept, under the same
                // keys GetLeafTasks produced.
                GeneralDesignTask generalDesignTask = genTask.Value.Value as GeneralDesignTask;
                if (generalDesignTask != null)
                {
                    filteredGeneralTasks.Add(genTask.Key, new KeyValuePair<string, GeneralDesignTask>(genTask.Value.Key, generalDesignTask));
                }
            }

            List<KeyValuePair<string, KeyValuePair<string, GeneralDesignTask>>> list = filteredGeneralTasks.ToList();

            // Order comes from the task names alone; the dictionary keys play no part.
            list.Sort((pair1, pair2) => pair1.Value.Value.Name.CompareTo(pair2.Value.Value.Name));

            foreach (var pair in list)
            {
                outputList.Add(new QuadriDesignTask(pair.Value.Value));
            }

            return true;
        }

        /// <summary>
        /// Returns false only for an empty input, and then outputList is untouched. Otherwise the
        /// matching features are sorted by NTCFeatureName and appended after any entries already in
        /// outputList, and the method returns true even when none match.
        /// </summary>
        public bool FilterOutQuadriFeatures(List<QuadriFeature> inputList, QuadriType inputType, ref List<QuadriFeature> outputList)
        {
            List<QuadriFeature> tempList = new List<QuadriFeature>();

            if (inputList.Count == 0) return false;
            
            foreach (var feature in inputList)
            {
                if (feature.QuadriType  == inputType)
                {
                    tempList.Add(feature);
                }
            }

            tempList.Sort((x, y) => x.NTCFeatureName.CompareTo(y.NTCFeatureName));

            foreach (var item in tempList)
            {
                outputList.Add(item);
            }
            return true;
        }

        public bool ImportTaskFeaturesAndAlignments(QuadriDesignTask inputTask, List<string> namePropertyExprList, out List<CalcBasisObject> outputList, out List<string> mainError)
        {
            outputList = new List<CalcBasisObject>();


            mainError = new List<string>();
            // As used below, Item1 feeds the alignment-feature matching and Item2 becomes the
            // result list, extended in place. Item3 is searched for alignment tasks and is then
            // appended to the result as well.
            Tuple<List<CalcBasisObject>, List<CalcBasisObject>, List<CalcBasisObject>> tuple = Calculation.GetAndSortTaskFeaturesFromTask(inputTask.NTCDesignTask, namePropertyExprList, out List<string> featureError);
            mainError.AddRange(featureError);

            List<CalcBasisObject> result = tuple.Item2;

            List<QuadriFeature> embeddedAlignments = new List<QuadriFeature>();
            string alignmentError = "";
            try
            {
                GetAlignmentsFromTaskAlignmentFeature(tuple.Item1, tuple.Item3, inputTask.NTCDesignTask,out embeddedAlignments, out alignmentError);
            }
           catch (Exception ex)
            {
                mainError.Add(@"Warning: Unexpected error occurred when getting alignment tasks from Quadri Model. Exception message: " + ex.Message);
            }
            if (alignmentError != "")
            {
                mainError.Add(alignmentError);
            }

            foreach (QuadriFeature embFeature in embeddedAlignments)
            {
                result.Add(embFeature);
            }
            foreach (CalcBasisObject alignment in tuple.Item3)
            {
                result.Add(alignment);
            }
            
            outputList = result;
            // Returns false when nothing was gathered; outputList is then set to the empty list.
            if (outputList.Count == 0) return false;

            return true;
        }

        /// <summary>
        /// The result is false only when the alignment search produced error text. Matching still
        /// runs on whatever alignments were found.
        /// </summary>
        public bool GetAlignmentsFromTaskAlignmentFeature(List<CalcBasisObject> AlignFeatureList, List<CalcBasisObject> calcTaskList, Task inputTask, out List<QuadriFeature> outputFeatures, out string err)
        {
            err = "";
            bool result = true;

            outputFeatures = new List<QuadriFeature>();
            List<Alignment> embeddedAlignments = FindAlignmentsAmongCalcTasks(calcTaskList, out string alignmentError);
            if (alignmentError != "")
            {
                err = err + alignmentError;
                result = false;
            }

            outputFeatures = GetSelectedAlignments(AlignFeatureList, inputTask, embeddedAlignments);

            return result;
        }

        /// <summary>
        /// A match creates an ALIGNMENT feature from the parent feature, without clipping and tied
        /// to that alignment, and copies the attributes of the input feature. The break leaves only
        /// the loop over result features, so one input can yield one entry per matching alignment.
        /// Each pair of feature and alignment fetches the task's result features again.
        /// </summary>
        public List<QuadriFeature> GetSelectedAlignments(List<CalcBasisObject> inputcalcBasislist, Task inputTask, List<Alignment> embeddedAlignmentTasks)
        {
            List<QuadriFeature> outputList = new List<QuadriFeature>();

            foreach (var calcBasisfeat in inputcalcBasislist)
            {
                QuadriFeature feature = calcBasisfeat as QuadriFeature;
                if (feature != null)
                {
                    foreach (var align in embeddedAlignmentTasks)
                    {
                        List<Feature> features = TaskConnectionManager.GetTaskByGUID(align.TaskGUID).GetResultFeatures();
                        foreach (var resFeat in features)
                            if (resFeat.Id == feature.GetParentFeature().Id)
                            {
                                QuadriFeature qFeat = new QuadriFeature(QuadriType.ALIGNMENT, inputTask, feature.GetParentFeature(),
                                    Task.ClippingMode.ClippingModeNone, align);
                                qFeat.AttributesAsDict = feature.AttributesAsDict;
                                outputList.Add(qFeat);
                                break;
                            }
                    }
                }
            }

            return outputList;
        }

        /// <summary>
        /// Inputs that are not QuadriTask are ignored. Leaf collection tasks under the
        /// product-control verification category are collected so that collection tasks in the
        /// input can be resolved by GUID.
        /// </summary>
        public List<Alignment> FindAlignmentsAmongCalcTasks(List<CalcBasisObject> inputList, out string alignmentError)
        {
            alignmentError = "";
            List<Alignment> resultList = new List<Alignment>();

            List<Task> topTasks = new List<Task>();
            foreach (var task in inputList)
            {
                QuadriTask qTask = task as QuadriTask;
                if (qTask != null)
                {
                    topTasks.Add(qTask.NTCTask);
                }
            }
            Task collectionProdControlsTop = TaskConnectionManager.GetTasks(DCM_NDAPI.TaskCategories.TaskTypeVerificationProductControl, false);

            List<Task> allCollectionsLeafTasks = new List<Task>();

            // Only the major version is used, to allow collection expansion from version 22 on.
            TaskConnectionManager.VersionNumber(out Version quadriVersion, out _);

            GetCollectionLeafTasks(collectionProdControlsTop.ChildTasks, ref allCollectionsLeafTasks);
          
            GetAlignmentFromCollection(topTasks, allCollectionsLeafTasks, quadriVersion, ref resultList, ref alignmentError);
            
            return resultList;
        }

        /// <summary>
        /// Works recursively: an alignment design task contributes its alignment, and a collection
        /// task is matched by GUID against the leaf collections and its selected tasks are walked
        /// the same way. A failure appends its message and stack trace to error, and the loop
        /// continues with the next task.
        /// </summary>
        private void GetAlignmentFromCollection(List<Task> inputAllTopTasks, List<Task> allCollections, Version inputQuadriVersion, ref List<Alignment> outputList, ref string error)
        {
            foreach (var task in inputAllTopTasks)
            {
                if (task.ToolType == @"AlignmentDesign")
                {
                    try
                    {
                        task.GetAlignment();
                        outputList.Add(task.GetAlignment());
                    }
                    catch (Exception ex)
                    { error += @"Error: 'GetAlignment' failed for task: " + task.Name + @" of type " + task.ToolType.ToString() + ".\n Quadri exception: " + ex.Message + " \n" + ex.StackTrace + "\n"; }
                }
                else if (task.ToolType == @"Collection" && inputQuadriVersion.Major >= 22)
                {
                    foreach (var leafCollection in allCollections)
                    {
                        if (task.GUID == leafCollection.GUID)
                        {
                            CollectionTask colTask = leafCollection as CollectionTask;
                            if (colTask != null)
                            {
                                List<Task> collectionTaskList = colTask.SelectionQuery.SelectedTasks;
                                GetAlignmentFromCollection(collectionTaskList, allCollections, inputQuadriVersion, ref outputList, ref error);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works depth first: a task with children is descended into and never added itself, and
        /// only childless tasks of type "Collection" are collected.
        /// </summary>
        private void GetCollectionLeafTasks(List<Task> inputList, ref List<Task> outputList)
        {
            foreach (Task task in inputList)
            {
                if (task.ChildTasks.Count != 0)
                {
                    GetCollectionLeafTasks(task.ChildTasks, ref outputList);
                }
                else if (task.ToolType == @"Collection")
                {
                    outputList.Add(task);
                }
            }
        }

        /// <summary>
        /// Creates a dictionary of name key - ID value attributes from a query.
        /// (Method available on main thread only!)
        /// </summary>
        /// <param name="query">The query to retrieve the features and attributes from.</param>
        /// <returns>Dictionary of attribute names ans IDs</returns>
        public static Dictionary<string, string> GetAttributeNameIdDictForQuery(Query query)
        {
            Dictionary<string, string> attributeNameIdDict = new Dictionary<string, string>();

            // Two views of the same query's results, with attribute keys as names and as ids, are
            // paired by position in BuildAttributeNameIdDict.
            FeatureSet featuresWithNameAttributes = query.GetResultFeaturesWithAttributesAsStrings();
            FeatureSet featuresWithIdAttributes = query.GetResultFeatures(false, false, true);

            PropertyExprHelper.BuildAttributeNameIdDict(featuresWithNameAttributes, featuresWithIdAttributes, attributeNameIdDict);

            return attributeNameIdDict;
        }
    }
}
