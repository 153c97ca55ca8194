/*
 * Shared text values: the application name, the tag text Rhino, a version label, and menu category
 * and subcategory names; as non-readonly static fields they can be reassigned at run time.
 */
namespace Quadri_Grasshopper_Connector
{
    public static class CommonAttributes
    {
        public static string ApplicationName = "QuadriGrasshopperConnector";
        public static string RhinoTag = "Rhino";
        public static string RGH_connector_version = "Version 1.0.0";
    }

    public static class GH_menu
    {
        public static string Category_Quadri = "Quadri";
        public static string SubCategory_Export = "Export";
        public static string SubCategory_Features = "Features";
        public static string SubCategory_Utilities = "Utilities";
    }
}
