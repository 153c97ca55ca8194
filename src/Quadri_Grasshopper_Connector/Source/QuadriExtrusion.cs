/*
 * Wraps an NDAPI extrusion solid as an exportable feature tagged SOLID and named after that type;
 * the solid becomes the Geometry of the inherited Feature, which GetFeature returns.
 */
using Vianova.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriExtrusion : QuadriObjectCommon
    {
        public QuadriSourceFeature SourceFeatureType = QuadriSourceFeature.LegacySolid;

        public QuadriExtrusion(NDAPI_ExtrusionSolid extrusionSolid)
        {
            QuadriType = QuadriType.SOLID;
            this.Name = QuadriType.ToString();
            SetGeometry(extrusionSolid);
        }

        public void SetGeometry(NDAPI_ExtrusionSolid extrusionSolid)
        {
            NTCFeature.Geometry = extrusionSolid;
        }

        public override Feature GetFeature()
        {
            return NTCFeature;
        }
    }
}
