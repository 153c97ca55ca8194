using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Novapoint.Service.TaskConnector;
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;
using Vianova.Novapoint.Service.Geometry;

namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Converts a BOUNDEDSOLID or EXTRUSION feature into a Rhino mesh in the current document
    /// units.
    /// </summary>
    public class comp_SelectQuadriSolid : GH_Component
    {
        #region Fields
        private GH_ObjectWrapper inputObject;
        private List<Mesh> outputList = new List<Mesh>();
        #endregion Fields
        /// <summary>
        /// Initializes a new instance of the comp_SelectQuadriSolid class.
        /// </summary>
        public comp_SelectQuadriSolid()
          : base(strComp.SolidSelector, strComp.SolidSelector, strComp.SolidSelector_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Features)
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(
                strParam.Features, strParam.Features_short, strParam.Features_desc, GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Item access means the component produces one mesh for each input feature.
            pManager.AddGenericParameter(strParam.Mesh, strParam.Mesh_short, strParam.Mesh_desc, GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //clear the lists for each run
            outputList.Clear();

            //Get input and return nothing if invalid 
            if (!DA.GetData(0, ref inputObject))
            {
                return;
            }

            // A non-feature input returns silently. A feature of the wrong type, handled below,
            // gets a warning instead.
            if (inputObject?.Value is not QuadriFeature inputFeature)
            {
                return;
            }

            //make the automatic version number check message popup appear immediately.
            TaskConnectionManager.VersionNumberCheckFlag(false);

            if (inputFeature == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Quadri Feature is null.");
                return;
            }

            // Only these two feature types are accepted. Any other type produces a warning and no
            // output.
            if (inputFeature.QuadriType != QuadriType.BOUNDEDSOLID && inputFeature.QuadriType != QuadriType.EXTRUSION)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input Quadri Feature is not of valid solid type.");
                return;
            }

            UnitSystem currentUnitSystem = UnitConverter.GetCurrentUnitSystem();

            // The mesh is built in the current document unit system, which is read just before
            // this call.
            Mesh outputMesh = Calculation.GetMeshFromOpenSolidFeature(inputFeature, currentUnitSystem);
            
            DA.SetData(0, outputMesh);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Reference_geometry_selector_24x24; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            get { return new System.Guid("108ee68b-56e3-449b-bb6c-ab96c56ebacb"); }
        }
    }
}
