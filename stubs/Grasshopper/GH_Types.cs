// Stand-in for Grasshopper's SDK: the data wrappers GH_ObjectWrapper, GH_Point and GH_Circle.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    // What the stand-in's data access unwraps: the value a wrapper holds.
    internal interface IGH_Wrapper
    {
        object RawValue { get; }
    }

    public class GH_ObjectWrapper : IGH_Wrapper
    {
        public GH_ObjectWrapper(object value)
        {
            Value = value;
        }

        public object Value { get; set; }

        object IGH_Wrapper.RawValue => Value;
    }

    public class GH_Point : IGH_Wrapper
    {
        public GH_Point()
        {
        }

        public GH_Point(Point3d value)
        {
            Value = value;
        }

        public Point3d Value { get; set; }

        object IGH_Wrapper.RawValue => Value;

        public bool CastTo<T>(out T target)
        {
            return Wrapper.CastTo(Value, out target);
        }
    }

    public class GH_Circle : IGH_Wrapper
    {
        public GH_Circle()
        {
        }

        public GH_Circle(Circle value)
        {
            Value = value;
        }

        public Circle Value { get; set; }

        object IGH_Wrapper.RawValue => Value;

        public bool CastTo<T>(out T target)
        {
            return Wrapper.CastTo(Value, out target);
        }
    }

    internal static class Wrapper
    {
        internal static bool CastTo<T>(object value, out T target)
        {
            if (value is T result)
            {
                target = result;
                return true;
            }
            target = default;
            return false;
        }
    }
}
