namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Enum containing the kinds of extrusion ring input
    /// </summary>
    public enum RingType
    {
        INVALID,
        CIRCLE,
        LINESTRING
    }
}
