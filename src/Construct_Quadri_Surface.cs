using Grasshopper.Kernel;
using Novapoint.Service.TaskConnector;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Vianova.Novapoint.Service.Geometry;
using System;

namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Grasshopper component that turns one mesh or brep into a Quadri bounded solid or TIN surface
    /// and attaches the given export properties to it.
    /// </summary>
    public class comp_ConstructNDAPI_TinSurface : GH_Component
    {
        /// <summary>
        /// Holds the last successful result. A failed conversion leaves it as it was, and it is
        /// then not sent to the output.
        /// </summary>
        private QuadriObjectCommon output;
        private GeometryBase inputMeshOrBrep;
        /// <summary>
        /// Cleared at the start of every solve so that properties from an earlier solve are never
        /// attached to the new object.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> inputProperties = new List<KeyValuePair<string, string>>();//for storing input prperties

        /// <summary>
        /// Initializes a new instance of the comp_ConstructNDAPI_TinSurface class.
        /// </summary>
        public comp_ConstructNDAPI_TinSurface()
          : base(strComp.constructQuadriSurface, strComp.constructQuadriSurface, strComp.constructQuadriSurface_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Export)
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.primary;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(strParam.Geometry, strParam.Geometry_short, strParam.Geometry_desc_open, GH_ParamAccess.item);
            pManager.AddGenericParameter(strParam.ExportProps, strParam.ExportProps_short, strParam.ExportProps_desc, GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                  strParam.QuadriGeometry, strParam.QuadriGeometry_short, strParam.QuadriGeometry_desc, GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //make the automatic version number check message popup appear immediately.
            TaskConnectionManager.VersionNumberCheckFlag(false);

            //clear 
            inputProperties.Clear();

            //Get input and return nothing if invalid 
            if (!DA.GetData(0, ref inputMeshOrBrep))
            {
                return;
            }

            // If the property list cannot be read, nothing is output, even when the geometry is
            // valid.
            if (!DA.GetDataList(1, inputProperties))
            {
                return;
            }

            UnitSystem currentUnitSystem = UnitConverter.GetCurrentUnitSystem();


            // Only one of these two casts can succeed. Any other geometry type, such as a curve or
            // surface, is rejected below.
            Brep inputBrepSolid = inputMeshOrBrep as Brep;

            Mesh inputMesh = inputMeshOrBrep as Mesh;

            if (inputBrepSolid == null && inputMesh == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input geometry must be a mesh or brep.");
                return;
            }

            bool successFlag = false;

            //convert input mesh to Quadri geometry
            if (inputMesh != null)
            {
                // For a mesh, closedness alone decides between the solid path and the surface
                // path.
                successFlag = HandleTinSurfaceInputGeometry(inputMesh.IsClosed, inputMesh, currentUnitSystem, ref output);
            }
            else if(inputBrepSolid != null)
            {
                // The brep is meshed at render-mesh quality. The solid/surface choice below uses
                // the brep's IsSolid, not whether this mesh is closed.
                Mesh meshFromBrep = Calculation.MeshFromBrep(inputBrepSolid, MeshingParameters.QualityRenderMesh);
                if (meshFromBrep == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create a mesh from the input brep.");
                    return;
                }

                successFlag = HandleTinSurfaceInputGeometry(inputBrepSolid.IsSolid, meshFromBrep, currentUnitSystem, ref output);
            }

            if (successFlag)
            {
                DA.SetData(0, output);// put it to outputs
            }
        }

        /// <summary>
        /// input geometry is Mesh. Solid = closed mesh. Surface = open mesh :D
        /// </summary>
        /// <param name="isSolid"></param>
        /// <param name="inputMesh"></param>
        /// <param name="currentUnitSystem"></param>
        /// <param name="output"></param>
        /// <returns>Success flag</returns>
        private bool HandleTinSurfaceInputGeometry(bool isSolid, Mesh inputMesh, UnitSystem currentUnitSystem, ref QuadriObjectCommon output)
        {
            // Closed input becomes a bounded solid, and all other input falls through to the TIN
            // surface path. Properties are attached only after a conversion succeeds.
            if (isSolid)
            {
                if (Calculation.ConvertClosedMesh(inputMesh, currentUnitSystem, out NDAPI_BoundedSolid boundedSolidGeometry))
                {
                    var quadriBoundedSolidObject = new QuadriBoundedSolid(boundedSolidGeometry);
                    quadriBoundedSolidObject.AddExportProperties(inputProperties);

                    output = quadriBoundedSolidObject;
                    return true;
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert input brep to closed Quadri Solid.");
                    return false;
                }
            }

            // A null result means the conversion failed, and output is left unchanged.
            QuadriSurface quadriSurface = Calculation.CreateTinSurfaceFromMesh(inputMesh, currentUnitSystem);

            if (quadriSurface == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert input brep to Quadri Tin Surface.");
                return false;
            }

            quadriSurface.AddExportProperties(inputProperties);

            output = quadriSurface;
            return true;
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.Construct_Quadri_Surface_24x24; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            get { return new System.Guid("7fe0e889-13a1-4e1a-afff-c49e5ba860e8"); }
        }
    }
}
