/*
 * Finds the connector's Rhino package folder and registers its Grasshopper template with Quadri.
 * ImportTemplate runs three setters in order, each using the last one's result. The package path
 * comes from AppData, the Rhino major version and the application name; the version comes from the
 * first line of manifest.txt there; the template folder is the package path, then that version,
 * then TemplateFolderName. A failure sets WarningMessage and returns false.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Text;

using Novapoint.Service.TaskConnector;
using Rhino;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriTemplateImporter
    {
        public string TemplateFolderDirectory { get; private set; }
        public string TemplateFolderName { get; private set; } = "RhinoGrasshopperTemplate";
        public string PackageDirectory { get; private set; }
        public string CurrentVersion { get; private set; }
        public string WarningMessage { get; private set; } = "";

        public QuadriTemplateImporter()
        {
            
        }

        private void SetPackageDirectory()
        {
            Version rhinoVersion = RhinoApp.Version;

            StringBuilder packageString = new StringBuilder();
            packageString.Append(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            // For example, Rhino 7 gives AppData + "\McNeel\Rhinoceros\packages\7.0\" +
            // ApplicationName + "\". The trailing backslash matters because later steps append to
            // this path directly.
            packageString.Append(@"\McNeel\Rhinoceros\packages\" + rhinoVersion.Major.ToString() + @".0\" + CommonAttributes.ApplicationName +  @"\");
            PackageDirectory = packageString.ToString();
        }

        private void SetCurrentVersion()
        {
            StringBuilder manifestFile = new StringBuilder();
            string manifestString = "";
            manifestFile.Append(PackageDirectory + @"manifest.txt");
            using (StreamReader sr = File.OpenText(manifestFile.ToString()))
            {
                // Only the first line is read. A missing file throws, and ImportTemplate catches
                // that.
                manifestString = sr.ReadLine();
                sr.Close();
            }
            CurrentVersion = manifestString;
        }

        private void SetTemplateFolderDirectory()
        {
            StringBuilder templateFolder = new StringBuilder();
            templateFolder.Append(PackageDirectory);
            templateFolder.Append(CurrentVersion + @"\");
            templateFolder.Append(TemplateFolderName);
            TemplateFolderDirectory = templateFolder.ToString();
        }

        /// <summary>
        /// Imports The Rhino template to Quadri.
        /// </summary>
        public bool ImportTemplate()
        {
            try
            {
                // The order is required: SetCurrentVersion reads PackageDirectory, and
                // SetTemplateFolderDirectory reads CurrentVersion.
                SetPackageDirectory();
                SetCurrentVersion();
                SetTemplateFolderDirectory();
            }
            catch (Exception ex)
            {
                WarningMessage = "Failed to examine QuadriGrasshopperConnector package directory." + "\nException: "+ex.Message;
                return false;
            }

            SetTemplateFolderDirectory();

            try
            {
                // The exception message of a failed registration is kept in WarningMessage for the
                // caller.
                TaskConnectionManager.RegisterGeneralDesignTaskTemplate("", TemplateFolderName, TemplateFolderDirectory);
            }
            catch (Exception ex)
            {
                WarningMessage = "Failed to register task template."+"\nException: "+ex.Message;
                return false;
            }
            
            return true;    
        }
    }
}
