/*
 * Wraps Novapoint tasks and Quadri features as entries of a toolbar drop-down so a user can pick
 * one. ComboBoxWrap owns a ToolStripComboBox and a label whose text depends on its QuadriType. It
 * fills the box either with the leaf tasks of the Rhino task tree or with the features of a list
 * that match its own type, sorted by display name, and then widens the drop-down to fit the
 * longest entry. ComboBoxItem supplies each display name through ToString. NTC_Alignment pairs a
 * rebuilt feature with an alignment.
 */
using System;
using Novapoint.Service.TaskConnector;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Holds either a task with its tree path or a feature; the private type decides which of the
    /// two ToString reads, and the other part stays at its default.
    /// </summary>
    public class ComboBoxItem
    {
        public QuadriFeature QuadriFeature;
        public Task Task { get; set; }
        public string Name { get; set; } = "";
        public string FullPath { get; set; } = "";
        private QuadriType NTCType;

        /// <summary>
        /// Task items are tagged TASK so ToString shows the task name; FullPath keeps the path that
        /// the leaf-task search produced.
        /// </summary>
        public ComboBoxItem(string inputPath, Task inputTask)
        {
            Task = inputTask;
            Name = Task.Name;
            FullPath = inputPath;
            NTCType = QuadriType.TASK;
        }

        /// <summary>
        /// Feature items take their type from the feature, so ToString returns the feature's name
        /// and Name stays empty.
        /// </summary>
        public ComboBoxItem(QuadriFeature inputFeature)
        {
            QuadriFeature = inputFeature;
            NTCType = inputFeature.QuadriType;
        }
        public override string ToString()
        {
            if (NTCType == QuadriType.TASK)
            {
                return Name;
            }
            return QuadriFeature.NTCFeatureName;
        }
    }

    public class ComboBoxWrap
    {
        public ComboBoxItem SelectedItem;
        public ToolStripComboBox internalComboBox = new ToolStripComboBox();
        public ToolStripLabel comboBoxLabel = new ToolStripLabel();
        public QuadriType QuadriType;


        public ComboBoxWrap(QuadriType inputType)
        {
            QuadriType = inputType;
            switch (QuadriType)
            {
                case QuadriType.ALIGNMENT:
                    comboBoxLabel.Text = $"Choose one Quadri Alignment below:";
                    break;
                case QuadriType.LINE:
                    comboBoxLabel.Text = $"Choose one Quadri Line below:";
                    break;
                case QuadriType.SURFACE:
                    comboBoxLabel.Text = $"Choose one Quadri Surface below:";
                    break;
                case QuadriType.TASK:
                    comboBoxLabel.Text = $"Choose one Quadri Task below:";
                    break;
                case QuadriType.POINTPARENT:
                    comboBoxLabel.Text = "Choose one Quadri Coordinate Group below:";
                    break;
                default:
                    comboBoxLabel.Text = "Choose one below:";
                    break;
            }
            // AutoSize is turned off because otherwise the tool strip sizes the item itself and
            // ignores the fixed Height.
            internalComboBox.AutoSize = false;
            internalComboBox.Height = 20;
        }

        public bool PopulateComboboxWithTasks()
        {
            // Cleared before the tree is fetched, so on any failure the box is left empty and
            // false is returned.
            internalComboBox.Items.Clear();
            var leafTasks = new Dictionary<string, KeyValuePair<string, Task>>();
            string leafPath = "";
            Task rootTask;
            try
            {
                // Any exception while reading the task tree is swallowed and reported only as
                // false.
                rootTask = Calculation.GetRhinoTasksTree();
            }
            catch
            {
                return false;
            }

            if (rootTask == null)
            {
                return false;
            }
            // Fills leafTasks with values that pair each leaf task with its path; leafPath is the
            // running path passed by reference.
            Calculation.GetLeafTasks(rootTask, ref leafTasks, ref leafPath);
            List<KeyValuePair<string, KeyValuePair<string, Task>>> taskList = leafTasks.ToList();
            // Ordered by task name with culture-sensitive comparison; the dictionary key plays no
            // part in the order.
            taskList.Sort((pair1, pair2) => pair1.Value.Value.Name.CompareTo(pair2.Value.Value.Name));
            foreach (var kvp in taskList)
            {
                ComboBoxItem newComboItem = new ComboBoxItem(kvp.Value.Key, kvp.Value.Value);
                internalComboBox.Items.Add(newComboItem);
            }
            SetInternalComboBoxDropDownWidth();
            // True even when the tree has no leaves and the box is empty.
            return true;
        }
        public bool PopulateComboBoxWithFeatures(List<QuadriFeature> inputList)
        {
            List<ComboBoxItem> allItems = new List<ComboBoxItem>();
            internalComboBox.Items.Clear();
            // An empty list and a list with no feature of this box's type both return false and
            // leave the box cleared.
            if (inputList.Count == 0)
            {
                return false;
            }
            foreach (var feature in inputList)
            {
                if (feature.QuadriType == QuadriType)
                {
                    ComboBoxItem item = new ComboBoxItem(feature);
                    allItems.Add(item);
                }
            }
            allItems.Sort((x, y) => x.QuadriFeature.NTCFeatureName.CompareTo(y.QuadriFeature.NTCFeatureName));

            foreach (ComboBoxItem item in allItems)
            {
                internalComboBox.Items.Add(item);
            }
            if (internalComboBox.Items.Count == 0)
            {
                return false;
            }
            SetInternalComboBoxDropDownWidth();
            return true;
        }

        /// <summary>
        /// Picks the entry with the most characters, keeping the first on a tie, measures it in the
        /// box's font and adds 5 pixels. It compares character counts, not rendered widths, and
        /// does nothing for an empty box.
        /// </summary>
        private void SetInternalComboBoxDropDownWidth()
        {
            if (internalComboBox.Items.Count != 0)
            {
                string longestString = "";
                string currentString = "";
                foreach (var comboToolItem in internalComboBox.Items)
                {
                    currentString = comboToolItem.ToString();
                    if (currentString.Length > longestString.Length)
                    {
                        longestString = currentString;
                    }
                }
                System.Drawing.Size size = TextRenderer.MeasureText(longestString, internalComboBox.Font);
                int width = size.Width;
                internalComboBox.DropDownWidth = width + 5;
            }
        }
    }

    public class NTC_Alignment
    {
        public QuadriFeature QuadriFeature;
        public Alignment NTCAlignment = new Alignment();
        public NTC_Alignment(QuadriFeature quadriFeature, Alignment inputAlignment)
        {
            // The copy is rebuilt from the parent Feature, so its geometry is that feature's
            // Geometry and its attributes are re-read from it, not taken from quadriFeature's own
            // fields.
            QuadriFeature = new QuadriFeature(quadriFeature.QuadriType, quadriFeature.DesignTaskOrigin, quadriFeature.GetParentFeature(), quadriFeature.GetParentFeature().Geometry, quadriFeature.ClippingMode);
            NTCAlignment = inputAlignment;
        }
    }
}
