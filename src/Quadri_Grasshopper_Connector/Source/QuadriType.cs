/*
 * Two enums without explicit values, so members number from zero in order: twelve kinds in
 * QuadriType, five legacy kinds in QuadriSourceFeature.
 */
namespace Quadri_Grasshopper_Connector
{
    public enum QuadriType
    {
        SURFACE,
        LINE,
        ALIGNMENT,
        POINT,
        MULTIPOINT,
        BOUNDEDSOLID,
        EXTRUSION,
        SOLID,
        TEXTURE,
        TASK,
        DESIGNTASK,
        POINTPARENT
    }

    public enum QuadriSourceFeature
    {
        LegacySolid,
        LegacyCurve,
        LegacyMultiPoint,
        LegacyPoint,
        LegacySurface
    }
}
