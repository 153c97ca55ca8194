/*
 * Holds the display names and descriptions for the plugin's Grasshopper components. The components
 * pass a name twice, as name and nickname, and its _desc partner as the description to the
 * GH_Component base constructor, as the chainage and export components show. Each description is
 * an interpolated string that ends with CommonAttributes.RGH_connector_version. Its value is fixed
 * once, when the class is first initialized, so later changes to the version value do not show up
 * in these strings. The fields are public static and not readonly, so code anywhere can reassign
 * them, and any component constructed after that picks up the new text.
 */
using Rhino;
using System.Linq;
using System.Threading.Tasks;

namespace Quadri_Grasshopper_Connector
{
    public static class strComp
    {
        public static string FeatureSelector = "Quadri Feature Selector";
        /// <summary>
        /// The "\n" places the version value on its own line in the component's description text.
        /// </summary>
        public static string FeatureSelector_desc = $"Gets Quadri Features from the input Quadri Design Task.\n{CommonAttributes.RGH_connector_version}";
        public static string DesignTaskSelector = "Quadri Design Task Selector";
        /// <summary>
        /// This description also carries release notes ahead of the version, so its text is longer
        /// and spans several lines.
        /// </summary>
        public static string DesignTaskSelector_desc = $"Gets valid Design Tasks from an open Quadri model. \n\nRelease notes {CommonAttributes.RGH_connector_version}\n* Bug fix: Pipe geometries get wrong geometry";
        public static string AlignmentSelector = "Quadri Alignment Selector";
        public static string AlignmentSelector_desc = $"Deconstructs Quadri Alignments.\n{CommonAttributes.RGH_connector_version}";
        public static string LineSelector = "Quadri Line Selector";
        public static string LineSelector_desc = $"Deconstructs Quadri Lines into its vertices.\n{CommonAttributes.RGH_connector_version}";
        public static string PointSelector = "Quadri Point Selector";
        public static string PointSelector_desc = $"Converts Quadri Points to Rhino points.\n{CommonAttributes.RGH_connector_version}";
        public static string MultiPointSelector = "Quadri Multipoint Selector";
        public static string MultiPointSelector_desc = $"Converts Quadri Multipoints to Rhino points.\n{CommonAttributes.RGH_connector_version}";
        public static string SurfaceSelector = "Quadri Surface Selector";
        public static string SurfaceSelector_desc = $"Converts Quadri Surface geometry to Rhino mesh.\n{CommonAttributes.RGH_connector_version}";
        /// <summary>
        /// Used as both name and nickname by compFunc_ExportGeometryToQuadri.
        /// </summary>
        public static string ExportBrep = "Export Quadri Geometry";
        public static string ExportBrep_desc = $"Exports input Quadri geometry to the input Design Task.\n{CommonAttributes.RGH_connector_version}";
        public static string ChainageQuery = "Quadri Chainage Query";
        /// <summary>
        /// Reads strParam.ChainagePointList so that the input name quoted in the description is the
        /// same text the chainage components use for their alignment-geometry input parameter.
        /// </summary>
        public static string ChainageQuery_desc = $"Gets 3d points and corresponding tangents from the input {strParam.ChainagePointList} and chainage values.\n{CommonAttributes.RGH_connector_version}";
        /// <summary>
        /// Used as both name and nickname by compFunc_ChainageSetByInterval.
        /// </summary>
        public static string ChainageInterval = "Quadri Chainage Interval";
        public static string ChainageInterval_desc = $"Gets the 3d points of the corresponding chainage interval input.\n{CommonAttributes.RGH_connector_version}";
        public static string QuadriExtrusion = "Quadri Extrusion";
        /// <summary>
        /// The description tells users that cross sections are read in the global XY plane, with no
        /// local plane transform.
        /// </summary>
        public static string QuadriExtrusion_desc = $"Creates a Solid Quadri Extrusion from an input cross section. Local section coordinate system is equal to the global XY plane.\n{CommonAttributes.RGH_connector_version}";
        public static string QuadriExtrusionTube = "Quadri Hollow Extrusion";
        /// <summary>
        /// The hollow variant takes two cross sections, as its description says.
        /// </summary>
        public static string QuadriExtrusionTube_desc = $"Creates a Hollow Quadri Extrusion from two input cross sections. Local section coordinate system is equal to the global XY plane.\n{CommonAttributes.RGH_connector_version}";
        public static string ConstructExAttr = "Construct Quadri Export Properties";
        /// <summary>
        /// The description documents how the component is used: extra properties come in as two
        /// parallel lists of names and values, which the component merges.
        /// </summary>
        public static string ConstructExAttr_desc = $"Constructs Quadri export properties. \nAdditional properties can be added as two separate lists of corresponding name-value pairs, which this component will merge together.\n{CommonAttributes.RGH_connector_version}";
        public static string SolidSelector = "Quadri Solid Selector";
        public static string SolidSelector_desc = $"Converts Quadri Solid geometry to Rhino mesh.\n{CommonAttributes.RGH_connector_version}";
        public static string constructNDAPILinestring = "Construct Quadri Line";
        public static string constructNDAPILinestring_desc = $"Constructs a Quadri Line ready for export to a Quadri Model based on input vertices.\n{CommonAttributes.RGH_connector_version}";
        public static string constructNDAPIMultipoint = "Construct Quadri Multipoint";
        public static string constructNDAPIMultipoint_desc = $"Constructs Quadri Multipoint ready for export to a Quadri Model based on input list of 3d points.\n{CommonAttributes.RGH_connector_version}";
        public static string constructNDAPISolid = "Construct Quadri Solid";
        public static string constructNDAPISolid_desc = $"Constructs a Quadri Solid ready for export to a Quadri Model based on input mesh or brep.\n{CommonAttributes.RGH_connector_version}";
        public static string constructQuadriSurface = "Construct Quadri Surface";
        public static string constructQuadriSurface_desc = $"Constructs a Quadri Surface ready for export to a Quadri Model based on input mesh or brep.\n{CommonAttributes.RGH_connector_version}";
        public static string constructNDAPIPoint = "Construct Quadri Point";
        public static string constructNDAPIPoint_desc = $"Constructs a Quadri Surface ready for export to a Quadri Model based on input point.\n{CommonAttributes.RGH_connector_version}";
        public static string computeHeight = "Quadri Elevation Task";
        /// <summary>
        /// The -99999 "no elevation" value is stated here only as user-facing text; this class does
        /// not produce it.
        /// </summary>
        public static string computeHeight_desc = $"Returns the top most elevation resulting from the computation. Returns -99999 if no elevation is found.\n{CommonAttributes.RGH_connector_version}";
        public static string computeChainageNumbers = "Quadri Compute Chainage";
        public static string computeChainageNumbers_desc = $"Computes the chainage of the input points projected onto the input alignment.\n{CommonAttributes.RGH_connector_version}";
        public static string constructQuadriTexture = "Construct Quadri Texture";
        public static string constructQuadriTexture_desc = $"Creates a texture which is possible to render in Rhino and transfer to the Quadri model\n{CommonAttributes.RGH_connector_version}";
        /// <summary>
        /// This string begins with a space, and that space is part of the displayed component name.
        /// </summary>
        public static string modelInfo = " Quadri Model Info";
        public static string modelInfo_desc = $"Gets model info from the current active Quadri model.\n{CommonAttributes.RGH_connector_version}";
    }

}
