/*
 * Holds the two labels shown for a designed-or-existing choice.
 */
namespace Quadri_Grasshopper_Connector
{
    public static class stringsForms
    {
        public static string proposedOrExisting_designed = "Designed";
        public static string proposedOrExisting_existing = "Existing";
    }
}
