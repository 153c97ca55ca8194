// Stand-in for Grasshopper's SDK: IGH_DataAccess, through which SolveInstance reads its inputs and fills its outputs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_DataAccess
    {
        // The item of the current run; false when the input has no data.
        bool GetData<T>(int index, ref T destination);

        // Appends the input's whole list (an item-access input: the run's item); false when the input has no data.
        bool GetDataList<T>(int index, List<T> list);

        void SetData(int paramIndex, object data);

        void SetDataList(int paramIndex, IEnumerable data);
    }

    internal sealed class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component _component;
        private readonly int _run;

        public GH_DataAccess(GH_Component component, int run)
        {
            _component = component;
            _run = run;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            List<object> data = _component.Params.Input[index].VolatileData;
            if (data.Count == 0)
            {
                return false;
            }
            object value = data[Math.Min(_run, data.Count - 1)];
            if (value == null || !TryCast(value, out T result))
            {
                return false;
            }
            destination = result;
            return true;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            IGH_Param input = _component.Params.Input[index];
            List<object> data = input.VolatileData;
            if (data.Count == 0)
            {
                return false;
            }
            if (input.Access == GH_ParamAccess.item)
            {
                data = new List<object> { data[Math.Min(_run, data.Count - 1)] };
            }
            foreach (object value in data)
            {
                if (value == null)
                {
                    list.Add(default);
                }
                else if (TryCast(value, out T result))
                {
                    list.Add(result);
                }
            }
            return true;
        }

        public void SetData(int paramIndex, object data)
        {
            _component.Params.Output[paramIndex].VolatileData.Add(data);
        }

        /// <summary>
        /// Each run's items are appended to one flat list, so lists from several runs run together,
        /// unlike Grasshopper, which puts each run's output in its own branch of a data tree.
        /// </summary>
        public void SetDataList(int paramIndex, IEnumerable data)
        {
            foreach (object item in data)
            {
                _component.Params.Output[paramIndex].VolatileData.Add(item);
            }
        }

        // A value comes out as T when it is a T or its wrapper holds one; as its wrapper when T is object;
        // wrapped when T is GH_ObjectWrapper; converted when both are IConvertible. Otherwise an Error message.
        private bool TryCast<T>(object value, out T result)
        {
            object raw = value is IGH_Wrapper wrapper ? wrapper.RawValue : value;
            if (typeof(T) == typeof(object))
            {
                result = (T)Wrap(value);
                return true;
            }
            if (value is T direct)
            {
                result = direct;
                return true;
            }
            if (raw is T inner)
            {
                result = inner;
                return true;
            }
            if (typeof(T) == typeof(GH_ObjectWrapper))
            {
                result = (T)(object)new GH_ObjectWrapper(raw);
                return true;
            }
            if (raw is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                try
                {
                    result = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                }
            }
            _component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                $"Data conversion failed from {raw.GetType().Name} to {typeof(T).Name}");
            result = default;
            return false;
        }

        private static object Wrap(object value)
        {
            if (value is IGH_Wrapper)
            {
                return value;
            }
            if (value is Point3d point)
            {
                return new GH_Point(point);
            }
            if (value is Circle circle)
            {
                return new GH_Circle(circle);
            }
            return new GH_ObjectWrapper(value);
        }
    }
}
