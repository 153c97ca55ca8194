/*
 * Gives each component icon as a 24x24 bitmap under its own name. Every property is
 * expression-bodied, so each read makes a new Bitmap rather than returning a shared one: two reads
 * of the same name give two distinct objects, each a disposable GDI+ object owned by the caller. A
 * Bitmap made with only a width and height uses 32-bit ARGB pixels that start fully transparent,
 * so every icon here draws as empty.
 */
using System.Drawing;

namespace Quadri_Grasshopper_Connector.Properties
{
    /// <summary>
    /// The components' icons: blank 24x24 placeholders, as the icon art is not part of the sources.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Construct_Quadri_Line_24x24 => new Bitmap(24, 24);
        internal static Bitmap Construct_Quadri_Multipoint_24x24 => new Bitmap(24, 24);
        internal static Bitmap Construct_Quadri_Point_24x24 => new Bitmap(24, 24);
        internal static Bitmap Construct_Quadri_Solid_24x24 => new Bitmap(24, 24);
        internal static Bitmap Construct_Quadri_Surface_24x24 => new Bitmap(24, 24);
        internal static Bitmap Construct_Quadri_Texture_24x24_2 => new Bitmap(24, 24);
        internal static Bitmap Construct_Quadri_export_properties__24x24 => new Bitmap(24, 24);
        internal static Bitmap Export_Quadri_Geometry_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_Alignment_Selector2_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_Chainage_Interval_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_Chainage_Query_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_Design_Task_Selector_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_Feature_Selector_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_Line_Selector_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_Multipoint_Selector_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_Point_Selector_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_Surface_Selector_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_extrusion_24x24 => new Bitmap(24, 24);
        internal static Bitmap Quadri_hollow_extrusion_24x24 => new Bitmap(24, 24);
        internal static Bitmap Reference_geometry_selector_24x24 => new Bitmap(24, 24);
    }
}
