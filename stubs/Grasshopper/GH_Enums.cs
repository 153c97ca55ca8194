// Stand-in for Grasshopper's SDK: the enums for parameter access, runtime message levels and toolbar exposure.
namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item,
        list,
        tree
    }

    public enum GH_RuntimeMessageLevel
    {
        Error,
        Warning,
        Remark,
        Blank
    }

    public enum GH_Exposure
    {
        primary,
        secondary,
        tertiary
    }
}
