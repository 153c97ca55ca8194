/*
 * A Grasshopper component that turns one Quadri feature into a mesh. It reads a single feature and
 * passes only reference-geometry features to a shared Calculation instance. It outputs the
 * resulting mesh. Other feature types end the solve silently, while a null feature or a failed
 * conversion adds an error message.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;

using Rhino.Geometry;

namespace Quadri_Grasshopper_Connector
{
    public class comp_SelectReferenceGeometry : GH_Component
    {
        private QuadriFeature inputFeature;

        private List<Mesh> outputList = new List<Mesh>();
        private Calculation calc = new Calculation();
        private bool refreshFlag = true;

        public comp_SelectReferenceGeometry()
            : base(strComp.ReferenceGeomSelector, strComp.ReferenceGeomSelector, strComp.ReferenceGeomSelector_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Features)
        {
        }

        public override GH_Exposure Exposure
        {
            // Tertiary places the component in the third group of its subcategory panel.
            get { return GH_Exposure.tertiary; }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.Features, strParam.Features_short, strParam.Features_desc, GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.Mesh, strParam.Mesh_short, strParam.Mesh_desc, GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            outputList.Clear();
            // When no data arrives, the solve ends with the output left empty.
            if (!DA.GetData(0, ref inputFeature)) return;
            if (inputFeature == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Quadri Feature is null.");
                return;
            }
            // Features of any other type give no output and no message.
            if (inputFeature.QuadriType != QuadriType.REFGEOM)
                return;


            // A null result means the feature could not be converted.
            Mesh mesh = calc.GetMeshFromNTCSurfaceFeature(inputFeature);
            if (mesh == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create mesh.");
                return;
            }
            DA.SetData(0, mesh);
            return;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.comp_ReferenceGeometry_24; }
        }
        public override Guid ComponentGuid
        {
            // This fixed GUID lets saved definitions find the component again, so changing it
            // breaks existing files.
            get { return new Guid("108ee68b-56e3-449b-bb6c-ab96c56ebacb"); }
        }
    }
}
