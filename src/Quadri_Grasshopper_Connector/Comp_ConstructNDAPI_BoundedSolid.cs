/*
 * Turns one closed mesh or solid brep into a QuadriBoundedSolid carrying the given export
 * properties. A mesh is accepted as is if it is closed. A brep must be solid, and it is then
 * meshed with fast render settings, and that mesh must also come out closed. The resulting mesh
 * goes to Calculation.ConvertClosedMesh with the document unit system. Every failure adds an error
 * message and returns without setting the output.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using Vianova.Novapoint.Service.Geometry;

namespace Quadri_Grasshopper_Connector
{
    public class comp_ConstructNDAPI_BoundedSolid : GH_Component
    {
        /// <summary>
        /// Typed as GeometryBase so either a Mesh or a Brep can arrive through the generic input;
        /// the type is resolved in SolveInstance.
        /// </summary>
        private GeometryBase inputMeshOrBrep;
        private List<QuadriBoundedSolid> outputSolids = new List<QuadriBoundedSolid>();
        private List<KeyValuePair<string, string>> inputProperties = new List<KeyValuePair<string, string>>();

        public comp_ConstructNDAPI_BoundedSolid()
          : base(strComp.constructNDAPISolid, strComp.constructNDAPISolid, strComp.constructNDAPISolid_desc,
              GH_menu.Category_Quadri, GH_menu.SubCategory_Export)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;
        
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.Geometry, strParam.Geometry_short, strParam.Geometry_desc_closed, GH_ParamAccess.item);
            pManager.AddGenericParameter(strParam.ExportProps, strParam.ExportProps_short, strParam.ExportProps_desc, GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.QuadriSolid, strParam.QuadriSolid_short, strParam.QuadriSolid_desc, GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Called at the very start of every solve, before any input is read.
            Novapoint.Service.TaskConnector.TaskConnectionManager.VersionNumberCheckFlag(false);

            inputProperties.Clear();
            outputSolids.Clear();

            // A missing geometry or property list ends the solve silently, with no runtime
            // message.
            if (!DA.GetData(0, ref inputMeshOrBrep)) return;
            if (!DA.GetDataList(1, inputProperties)) return;

            // The unit system is read once per solve and handed to the conversion below.
            UnitSystem unit = UnitConverter.GetCurrentUnitSystem();

            if (inputMeshOrBrep == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input geometry is null.");
                return;
            }

            // This placeholder is replaced on every path that reaches the conversion; every other
            // path has already returned.
            Mesh inputMesh = new Mesh();

            // convert brep → mesh
            if (inputMeshOrBrep is Mesh mesh)
            {
                // Only a closed mesh can describe a bounded volume, so an open mesh is rejected
                // rather than repaired.
                if (mesh.IsClosed)
                {
                    inputMesh = mesh;
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input geometry is not of closed solid geometry.");
                    return;
                }
            }
            else if (inputMeshOrBrep is Brep brep)
            {
                // IsSolid is required before meshing, because an open brep could not yield the
                // closed mesh the conversion needs.
                if (brep.IsSolid)
                {
                    // Meshing can fail or leave gaps even for a solid brep, so both cases are
                    // checked separately below with distinct messages.
                    Mesh meshFromBrep = Calculation.MeshFromBrep(brep, MeshingParameters.FastRenderMesh);

                    if (meshFromBrep == null)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to create a mesh from the input brep.");
                        return;
                    }

                    if (!meshFromBrep.IsClosed)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Meshing the input brep did not produce a closed mesh. Check the brep for trimming flaws.");
                        return;
                    }

                    inputMesh = meshFromBrep;
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input geometry is not of closed solid geometry.");
                    return;
                }
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input must be of mesh or brep geometry.");
                return;
            }

            // The conversion reports success through its return value, and quadriSolid is only
            // used when it returned true.
            if (!Calculation.ConvertClosedMesh(inputMesh, unit, out NDAPI_BoundedSolid quadriSolid))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to convert input brep to closed Quadri Solid.");
                return;
            }

            // The properties are attached after the solid is built, so a failed conversion never
            // produces a partly filled output.
            QuadriBoundedSolid output = new QuadriBoundedSolid(quadriSolid);
            output.AddExportProperties(inputProperties);
            DA.SetData(0, output);
        }

        protected override Bitmap Icon => Properties.Resources.Construct_Quadri_Solid_24x24;

        public override Guid ComponentGuid => new Guid("75af9f54-3e41-419c-aa1c-9b36f651a869");
    }
}
