// Stand-in for Grasshopper's SDK: the Orientation transform, which maps one plane onto another.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types.Transforms
{
    public class Orientation
    {
        private readonly Plane _from;
        private readonly Plane _to;

        public Orientation(Plane from, Plane to)
        {
            _from = from;
            _to = to;
        }

        public Transform ToMatrix()
        {
            return Transform.PlaneToPlane(_from, _to);
        }
    }
}
