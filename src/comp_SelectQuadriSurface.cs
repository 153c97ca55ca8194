/*
 * Converts a Quadri surface, bounded-solid or extrusion feature into a Rhino mesh in current
 * document units by handing it to Calculation.GetMeshFromOpenSolidFeature. Other feature types
 * produce a warning and no output.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Vianova.Novapoint.Service;
using Vianova.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;
using Point = Vianova.Novapoint.Service.Point;

namespace Quadri_Grasshopper_Connector
{
    public class comp_SelectQuadriSurface : GH_Component
    {
        private GH_ObjectWrapper inputObject;
        /// <summary>
        /// Holds the most recent mesh; it is replaced on each successful solve.
        /// </summary>
        private Mesh outputMesh = new Mesh();

        public comp_SelectQuadriSurface() : base(strComp.SurfaceSelector, strComp.SurfaceSelector, strComp.SurfaceSelector_desc, GH_menu.Category_Quadri, GH_menu.SubCategory_Features) { }
        public override GH_Exposure Exposure { get => GH_Exposure.tertiary; }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(strParam.Features, strParam.Features_short, strParam.Features_desc, GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(strParam.Mesh, strParam.Mesh_short, strParam.Mesh_desc, GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Get Input
            if (!DA.GetData(0, ref inputObject))
            {
                // Without input, the solve ends with the output unset.
                return;
            }
            
            if (!(inputObject?.Value is QuadriFeature quadriFeature))
            {
                return;
            }

            // Three feature types are accepted; unlike the other selectors, any other type raises
            // a visible warning.
            if (quadriFeature.QuadriType != QuadriType.SURFACE && quadriFeature.QuadriType != QuadriType.BOUNDEDSOLID && quadriFeature.QuadriType != QuadriType.EXTRUSION)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input Quadri Feature is not of valid surface type.");
                return;
            }
            // Reached only after the type check passes.
            TaskConnectionManager.VersionNumberCheckFlag(false);
            // Set Output

            UnitSystem unitSystem = UnitConverter.GetCurrentUnitSystem();
            // The feature and the unit system are passed as is; meshing and scaling happen inside
            // Calculation.
            outputMesh = Calculation.GetMeshFromOpenSolidFeature(quadriFeature, unitSystem);  // Method located in "Calculation.cs"
            DA.SetData(0, outputMesh);
        }

        protected override Bitmap Icon => Properties.Resources.Quadri_Surface_Selector_24x24;

        public override Guid ComponentGuid => new Guid("3176b4cc-6f67-4320-a1e5-ae5239a41668");
    }
}
