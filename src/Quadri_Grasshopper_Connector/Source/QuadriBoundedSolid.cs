/*
 * Wraps an NDAPI bounded solid as an exportable feature: the constructor tags it BOUNDEDSOLID,
 * names it after that type and stores the solid as the Geometry of the Feature inherited from
 * QuadriObjectCommon, which GetFeature returns.
 */
using Vianova.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriBoundedSolid : QuadriObjectCommon
    {
        public QuadriSourceFeature SourceFeatureType = QuadriSourceFeature.LegacySolid;

        public QuadriBoundedSolid(NDAPI_BoundedSolid boundedSolid)
        {
            QuadriType = QuadriType.BOUNDEDSOLID;
            this.Name = QuadriType.ToString();
            SetGeometry(boundedSolid);
        }


        public void SetGeometry(NDAPI_BoundedSolid boundedSolid)
        {
            NTCFeature.Geometry = boundedSolid;
        }

        public override Feature GetFeature()
        {
            return NTCFeature;
        }
    }
}
