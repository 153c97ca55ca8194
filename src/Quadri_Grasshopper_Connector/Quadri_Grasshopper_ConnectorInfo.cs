using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;

using Novapoint.Service;
using Novapoint.Service.TaskConnector;
using Vianova.Novapoint.Service;
using Vianova.Novapoint.NDAPI;
using Rhino;

namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Implements the <see cref="GH_AssemblyInfo"/> class to provide some assembly info
    /// to the Grasshopper runtime and IDE.
    /// </summary>
    public class Quadri_Grasshopper_ConnectorInfo : GH_AssemblyInfo
    {
        /// <summary>
        /// Returns the name of the plugin.
        /// </summary>
        public override string Name
        {
            get
            {
                // CommonAttributes.ApplicationName is also the last folder of the package path in
                // QuadriTemplateImporter, so changing it moves the expected install folder.
                return CommonAttributes.ApplicationName;
            }
        }

        /// <summary>
        /// Returns the icon of the plugin.
        /// </summary>
        public override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the description of the plugin.
        /// </summary>
        public override string Description
        {
            get
            {
                // The description marks the plug-in as a pre-release.
                return "A Plug-In which enables interoperability with Quadri. PRE-RELEASE.";
            }
        }

        /// <summary>
        /// Returns the ID of the plugin.
        /// </summary>
        public override Guid Id
        {
            get
            {
                // Grasshopper identifies the assembly by this Id, so it has to stay the same
                // across builds.
                return new Guid("f3dae33f-4e88-4a52-aa86-14e1b137a196");
            }
        }

        /// <summary>
        /// Returns the author of the plugin.
        /// </summary>
        public override string AuthorName
        {
            get
            {
                return "Brimeto";
            }
        }

        /// <summary>
        /// Returns the contact of the plugin.
        /// </summary>
        public override string AuthorContact
        {
            get
            {
                return "";
            }
        }
    }
}
