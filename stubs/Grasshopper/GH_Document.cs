// Stand-in for Grasshopper's SDK: GH_Document, which holds components and solves them in the order they were added.
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
    public class GH_Document
    {
        private bool _solving;
        private bool _resolve;

        public List<GH_Component> Objects { get; } = new List<GH_Component>();

        public GH_EventServer EventServer { get; } = new GH_EventServer();

        public void AddObject(GH_Component obj, bool update)
        {
            obj.Document = this;
            Objects.Add(obj);
        }

        // Solves every component in the order added (upstream first); again if one asked for it meanwhile.
        public void NewSolution(bool expireAllObjects)
        {
            _solving = true;
            do
            {
                _resolve = false;
                foreach (GH_Component component in Objects)
                {
                    component.Solve();
                }
            }
            while (_resolve);
            _solving = false;
        }

        // Marks the document as changed; the stand-in keeps no such state.
        public void Modified()
        {
        }

        internal void RequestSolution()
        {
            if (_solving)
            {
                _resolve = true;
            }
            else
            {
                NewSolution(false);
            }
        }
    }

    public class GH_EventServer
    {
        public bool Enabled { get; set; } = true;
    }
}
