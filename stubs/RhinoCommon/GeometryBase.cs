// Stand-in for RhinoCommon (Rhino's SDK): the geometry base class and Point.
namespace Rhino.Geometry
{
    public abstract class GeometryBase
    {
    }

    // Only named by an alias in the plug-in.
    public class Point : GeometryBase
    {
    }
}
