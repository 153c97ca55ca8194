// Stand-in for Grasshopper's SDK: IGH_Param, a component's input or output, and the parameter class behind it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public interface IGH_Param
    {
        string Name { get; }

        GH_ParamAccess Access { get; }

        bool Optional { get; set; }

        // The params whose data this input reads (upstream outputs or panels).
        List<IGH_Param> Sources { get; }

        // The data this param holds in the current solution.
        List<object> VolatileData { get; }

        void AddSource(IGH_Param source);

        // The data of an input while nothing is connected; a single list or array argument gives its elements.
        void SetPersistentData(params object[] values);
    }

    internal sealed class ComponentParam : IGH_Param
    {
        private readonly List<object> _persistentData = new List<object>();

        public ComponentParam(string name, GH_ParamAccess access)
        {
            Name = name;
            Access = access;
        }

        public string Name { get; }

        public GH_ParamAccess Access { get; }

        public bool Optional { get; set; }

        public List<IGH_Param> Sources { get; } = new List<IGH_Param>();

        public List<object> VolatileData { get; } = new List<object>();

        public void AddSource(IGH_Param source)
        {
            Sources.Add(source);
        }

        public void SetPersistentData(params object[] values)
        {
            _persistentData.Clear();
            if (values.Length == 1 && values[0] is IEnumerable items && !(values[0] is string))
            {
                _persistentData.AddRange(items.Cast<object>());
            }
            else
            {
                _persistentData.AddRange(values);
            }
        }

        // Fills VolatileData from the sources, or from the persistent data when nothing is connected.
        internal void CollectData()
        {
            VolatileData.Clear();
            if (Sources.Count == 0)
            {
                VolatileData.AddRange(_persistentData);
                return;
            }
            foreach (IGH_Param source in Sources)
            {
                VolatileData.AddRange(source.VolatileData);
            }
        }
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();

        public List<IGH_Param> Output { get; } = new List<IGH_Param>();
    }
}
