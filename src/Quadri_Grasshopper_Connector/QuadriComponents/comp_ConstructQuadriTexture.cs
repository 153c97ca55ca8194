using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Quadri_Grasshopper_Connector.Properties;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Represents a component for constructing Quadri texture from an image file.
    /// </summary>
    public class comp_ConstructQuadriTexture : GH_Component
    {
        /// <summary>
        /// Initializes new instance of this class.
        /// </summary>
        public comp_ConstructQuadriTexture()
          : base(strComp.constructQuadriTexture, strComp.constructQuadriTexture, strComp.constructQuadriTexture_desc,
                GH_menu.Category_Quadri, GH_menu.SubCategory_Utilities)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter(strParam.ImageFilePath, strParam.ImageFilePath_short, strParam.ImageFilePath_desc);
            pManager.AddRectangleParameter(strParam.Rectangle, strParam.Rectangle_short, strParam.Rectangle_desc);
            // Read in SolveInstance as KeyValuePair<string, string> items, so upstream data must
            // carry that type.
            pManager.AddGenericParameter(strParam.ExportProps, strParam.ExportProps_short, strParam.ExportProps_desc, GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The single output is the QuadriTexture built in SolveInstance.
            pManager.AddGenericParameter(strParam.QuadriGeometry, strParam.QuadriGeometry_short, strParam.QuadriGeometry_desc,GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// The parameter data has been collected with a call to the GetData methods on the DA object.
        /// Furthermore, if there has been no data passed to an input parameter,
        /// then the component itself has already been set to an aborted state.
        /// </summary>
        /// <param name="DA">
        /// The DA object can be used to retrieve data from input parameters and
        /// to store data in output parameters.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            TaskConnectionManager.VersionNumberCheckFlag(false);

            // Texture handling needs major version 22 or newer. On older versions the solve stops
            // with only a warning and the output stays empty.
            if (!Calculation.TextureHandlingVersionCheck())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"Quadri version 22 or newer is required to use this component.");
                return;
            }

            // Declare and default initialize input variables:
            string inputImageFilePath = string.Empty;
            // Offset and scale have no input parameters, so every texture gets a zero offset and a
            // scale of 1.0.
            Rectangle3d inputRectangle = new Rectangle3d();
            Vector3d inputTextureOffset = new Vector3d();
            double inputScale = 1.0;
            List<KeyValuePair<string, string>> inputExportProps = new List<KeyValuePair<string, string>>();


            // Indices follow the order used in RegisterInputParams: image path, rectangle, export
            // properties. If any read fails, the solve ends with no output.
            if (!DA.GetData<string>(0, ref inputImageFilePath)) return;
            if (!DA.GetData<Rectangle3d>(1, ref inputRectangle)) return;
            if (!DA.GetDataList<KeyValuePair<string, string>>(2, inputExportProps)) return;

            // A missing file is reported as an error before a texture is built, and the output
            // stays empty.
            if (!File.Exists(inputImageFilePath))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    @"Could not create texture. Image path does not exist: " + inputImageFilePath);
                return;
            }

            // Only the path is stored here, so the image file must still exist whenever the
            // texture is later used.
            QuadriTexture outputTexture = new QuadriTexture(inputImageFilePath, inputScale, inputRectangle, inputTextureOffset);
            outputTexture.AddExportProperties(inputExportProps);

            DA.SetData(0, outputTexture);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.Construct_Quadri_Texture_24x24_2;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("c3690c81-07d7-4d1a-a8e9-462b4efcc053"); }
        }
    }
}
