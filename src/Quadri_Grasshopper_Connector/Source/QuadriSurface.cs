/*
 * Wraps an NDAPI TIN surface as an exportable feature tagged SURFACE and named after that type;
 * SetGeometry stores it as the inherited Feature's Geometry, which GetFeature returns.
 */
using Vianova.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriSurface : QuadriObjectCommon
    {
        public QuadriSourceFeature SourceFeatureType = QuadriSourceFeature.LegacySurface;

        public QuadriSurface(NDAPI_TinSurface tinSurface)
        {
            QuadriType = QuadriType.SURFACE;
            this.Name = QuadriType.ToString();
            SetGeometry(tinSurface);
        }

        public void SetGeometry(NDAPI_TinSurface tinSurface)
        {
            NTCFeature.Geometry = tinSurface;
        }

        public override Feature GetFeature()
        {
            return NTCFeature;
        }
    }
}
