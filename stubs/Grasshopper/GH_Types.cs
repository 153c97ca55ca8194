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

        public object Value { get; }

        object IGH_Wrapper.RawValue => Value;
    }

    // The base of the typed wrappers: holds one value and casts it out.
    public abstract class GH_Goo<T> : IGH_Wrapper
    {
        protected GH_Goo()
        {
        }

        protected GH_Goo(T value)
        {
            Value = value;
        }

        public T Value { get; }

        object IGH_Wrapper.RawValue => Value;

        public bool CastTo<Q>(out Q target)
        {
            if (Value is Q result)
            {
                target = result;
                return true;
            }
            target = default;
            return false;
        }
    }

    public class GH_Point : GH_Goo<Point3d>
    {
        public GH_Point()
        {
        }

        public GH_Point(Point3d value)
            : base(value)
        {
        }
    }

    public class GH_Circle : GH_Goo<Circle>
    {
        public GH_Circle()
        {
        }

        public GH_Circle(Circle value)
            : base(value)
        {
        }
    }
}
