/*
 * Wraps an NDAPI line string as an exportable feature tagged LINE and named after that type;
 * SetGeometry stores it as the inherited Feature's Geometry, which GetFeature returns.
 */
using Vianova.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriLineString : QuadriObjectCommon
    {
        public QuadriSourceFeature SourceFeatureType = QuadriSourceFeature.LegacyCurve;

        public QuadriLineString(NDAPI_LineString lineString)
        {
            QuadriType = QuadriType.LINE;
            this.Name = QuadriType.ToString();
            SetGeometry(lineString);
        }

        public override Feature GetFeature()
        {
            return NTCFeature;
        }

        public void SetGeometry(NDAPI_LineString lineString)
        {
            NTCFeature.Geometry = lineString;
        }
    }
}
