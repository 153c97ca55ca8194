namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Named export properties; their names are the property keys given to Quadri.
    /// </summary>
    public enum ExportProperties
    {
        NAME,
        MATERIAL,
        TEXTURE,
        PROPOSEDOREXISTING
    }
}
