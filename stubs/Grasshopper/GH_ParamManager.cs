// Stand-in for Grasshopper's SDK: the parameter managers through which a component registers its inputs and outputs.
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
    // Every Add…Parameter adds a param to the list and returns its index; a default becomes the input's persistent data.
    public abstract class GH_ParamManager
    {
        private readonly List<IGH_Param> _params;

        internal GH_ParamManager(List<IGH_Param> parameters)
        {
            _params = parameters;
        }

        public IGH_Param this[int index] => _params[index];

        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access)
        {
            return Add(name, access, null);
        }

        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access)
        {
            return Add(name, access, null);
        }

        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default)
        {
            return Add(name, access, @default);
        }

        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access)
        {
            return Add(name, access, null);
        }

        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default)
        {
            return Add(name, access, @default);
        }

        public int AddTextParameter(string name, string nickname, string description)
        {
            return Add(name, GH_ParamAccess.item, null);
        }

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access)
        {
            return Add(name, access, null);
        }

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default)
        {
            return Add(name, access, @default);
        }

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, List<string> @default)
        {
            return Add(name, access, @default);
        }

        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access)
        {
            return Add(name, access, null);
        }

        public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access)
        {
            return Add(name, access, null);
        }

        public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access)
        {
            return Add(name, access, null);
        }

        public int AddRectangleParameter(string name, string nickname, string description)
        {
            return Add(name, GH_ParamAccess.item, null);
        }

        /// <summary>
        /// Every kind of parameter becomes the same ComponentParam class and nickname and
        /// description are dropped, unlike Grasshopper, which makes a typed parameter such as
        /// Param_Number that keeps both texts and converts incoming data.
        /// </summary>
        private int Add(string name, GH_ParamAccess access, object @default)
        {
            var param = new ComponentParam(name, access);
            if (@default != null)
            {
                param.SetPersistentData(@default);
            }
            _params.Add(param);
            return _params.Count - 1;
        }
    }
}
