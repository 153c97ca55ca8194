/*
 * Wraps an NDAPI point as an exportable feature tagged POINT, storing the point as the inherited
 * Feature's Geometry.
 */
using Vianova.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriPoint : QuadriObjectCommon
    {
        public QuadriSourceFeature SourceFeatureType = QuadriSourceFeature.LegacyPoint;

        public QuadriPoint(NDAPI_Point inputPoint)
        {
            SetGeometry(inputPoint);
            QuadriType = QuadriType.POINT;
            Name = QuadriType.ToString();
        }

        public override Feature GetFeature()
        {
            return NTCFeature;
        }

        public void SetGeometry(NDAPI_Point point)
        {
            NTCFeature.Geometry = point;
        }

        /// <summary>
        /// Name is reset to the type name on every call, so a Name assigned from outside is
        /// overwritten once the object is printed.
        /// </summary>
        public override string ToString()
        {
            Name = QuadriType.ToString();
            return Name;
        }
    }
}
