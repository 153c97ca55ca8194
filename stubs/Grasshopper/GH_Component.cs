// Stand-in for Grasshopper's SDK: GH_Component, the base of every component, and how one solution runs it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
    public abstract class GH_Component
    {
        private readonly Dictionary<GH_RuntimeMessageLevel, List<string>> _messages =
            new Dictionary<GH_RuntimeMessageLevel, List<string>>();

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(Params.Output));
        }

        public string Name { get; }

        public string NickName { get; }

        public string Description { get; }

        public string Category { get; }

        public string SubCategory { get; }

        public abstract Guid ComponentGuid { get; }

        public virtual GH_Exposure Exposure => GH_Exposure.primary;

        public Bitmap Icon_24x24 => Icon;

        protected virtual Bitmap Icon => null;

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

        // The 1-based number of the current SolveInstance run within one solution.
        public int RunCount { get; private set; }

        internal GH_Document Document { get; set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected abstract void SolveInstance(IGH_DataAccess DA);

        /// <summary>
        /// Nothing is written or read here and true is always returned, unlike Grasshopper, where
        /// the base methods store and restore the component's own state.
        /// </summary>
        public virtual bool Write(GH_IWriter writer)
        {
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            return true;
        }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!_messages.TryGetValue(level, out List<string> list))
            {
                list = new List<string>();
                _messages[level] = list;
            }
            list.Add(text);
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            return _messages.TryGetValue(level, out List<string> list) ? list.ToList() : new List<string>();
        }

        public GH_Document OnPingDocument()
        {
            return Document;
        }

        // With recompute, the component's document solves again.
        public void ExpireSolution(bool recompute)
        {
            // Nothing is expired here: without recompute the call does nothing, and with it the
            // whole document is solved, unlike Grasshopper, which also expires this component and
            // everything downstream.
            if (recompute)
            {
                Document?.RequestSolution();
            }
        }

        /// <summary>
        /// Only the component's additional items reach the menu here, unlike Grasshopper, which
        /// first adds its standard component menu items.
        /// </summary>
        public bool AppendMenuItems(ToolStripDropDown menu)
        {
            AppendAdditionalComponentMenuItems(menu);
            return true;
        }

        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
        }

        protected static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click)
        {
            var item = new ToolStripMenuItem(text);
            item.Click += click;
            menu.Items.Add(item);
            return item;
        }

        // One solution: clears messages and outputs, gathers the inputs, and runs SolveInstance once per item index
        // (the longest item-access input; a shorter one repeats its last item).
        internal void Solve()
        {
            _messages.Clear();
            foreach (IGH_Param output in Params.Output)
            {
                output.VolatileData.Clear();
            }
            foreach (ComponentParam input in Params.Input.OfType<ComponentParam>())
            {
                input.CollectData();
            }
            int runs = Params.Input
                .Where(p => p.Access == GH_ParamAccess.item)
                .Select(p => p.VolatileData.Count)
                .DefaultIfEmpty(1)
                .Max();
            runs = Math.Max(runs, 1);
            for (int run = 0; run < runs; run++)
            {
                RunCount = run + 1;
                try
                {
                    SolveInstance(new GH_DataAccess(this, run));
                }
                catch (Exception e)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                }
            }
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(List<IGH_Param> parameters)
                : base(parameters)
            {
            }
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(List<IGH_Param> parameters)
                : base(parameters)
            {
            }
        }
    }
}
