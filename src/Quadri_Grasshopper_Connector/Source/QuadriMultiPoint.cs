/*
 * Wraps an NDAPI multipoint as an exportable feature tagged MULTIPOINT and named after that type;
 * the points are stored as the inherited Feature's Geometry, which GetFeature returns.
 */
using Vianova.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriMultiPoint : QuadriObjectCommon
    {
        public QuadriSourceFeature SourceFeatureType = QuadriSourceFeature.LegacyMultiPoint;
        public QuadriMultiPoint(NDAPI_MultiPoint multipoint)
        {
            QuadriType = QuadriType.MULTIPOINT;
            this.Name = QuadriType.ToString();
            SetGeometry(multipoint);
        }
        public override Feature GetFeature()
        {
            return NTCFeature;
        }

        public void SetGeometry(NDAPI_MultiPoint multipoint)
        {
            NTCFeature.Geometry = multipoint;
        }
    }
}
