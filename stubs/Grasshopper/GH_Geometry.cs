// Stand-in for Grasshopper's SDK: the namespace Grasshopper.Kernel.Geometry, which the plug-in imports but does not use.
namespace Grasshopper.Kernel.Geometry
{
    internal static class GeometryNamespace
    {
    }
}
