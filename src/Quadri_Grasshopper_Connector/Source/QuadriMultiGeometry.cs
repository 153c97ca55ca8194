/*
 * Turns Novapoint geometry into QuadriFeature objects for calculation input. UnpackMultiGeometry
 * walks a multi-geometry depth first, recursing into nested multi-geometries and passing every
 * other part to GetQuadriType. GetQuadriType maps the concrete NDAPI type to a QuadriType and
 * wraps it together with the owning feature, task and clipping mode. Parts that are unsupported or
 * invalid yield null and a warning line in the shared Error builder, and are left out of the
 * result list. Every part of one multi-geometry is wrapped with the same Feature, so the parts
 * share its ID, name and attributes.
 */
using Novapoint.Service.TaskConnector;
using System.Collections.Generic;
using System.Text;
using Vianova.Novapoint.Service.Geometry;
using static Novapoint.Service.TaskConnector.Task;

namespace Quadri_Grasshopper_Connector
{
    public static class QuadriMultiGeometry
    {
        /// <summary>
        /// Method to unpack each geometry within geometry objects
        /// </summary>
        public static void UnpackMultiGeometry(NDAPI_MultiGeometry inputMultiGeom, Feature inputFeature, GeneralDesignTask inputCurrentTask, ClippingMode clippingMode, ref List<CalcBasisObject> allfeatures, ref StringBuilder Error)
        {
            // An empty collection adds nothing and writes no warning.
            if (inputMultiGeom.Geometries.Count == 0)
            {
                return;
            }

            foreach (var inputGeometry in inputMultiGeom.Geometries)
            {
                var multiGeom = inputGeometry as NDAPI_MultiGeometry;
                if (multiGeom != null)
                {
                    // Nested results go into the same list in traversal order, so the output is
                    // flat: a collection holding a point and an inner collection of two polylines
                    // yields POINT, LINE, LINE.
                    UnpackMultiGeometry(multiGeom, inputFeature, inputCurrentTask, clippingMode, ref allfeatures, ref Error);
                }
                else
                {
                    // Null means the part was rejected and its warning has already been written.
                    var quadriGeom = GetQuadriType(inputGeometry, inputCurrentTask, inputFeature, clippingMode, ref Error);
                    if (quadriGeom != null)
                    {
                        allfeatures.Add(quadriGeom);
                    }
                }
            }
        }

        /// <summary>
        /// Sets returned object based on underlying geometry of NTC Feature
        /// </summary>
        public static CalcBasisObject GetQuadriType(Geometry quadriGeometry, GeneralDesignTask inputCurrentTask, Feature inputFeature, ClippingMode clippingMode, ref StringBuilder Error)
        {
            // The casts are tried in a fixed order and the first match wins; each accepted part
            // keeps its own geometry but shares inputFeature.
            var curve = quadriGeometry as NDAPI_DesignCurve;
            if (curve != null)
            {
                return new QuadriFeature(QuadriType.ALIGNMENT,
                                                inputCurrentTask,
                                                inputFeature,
                                                curve,
                                                clippingMode);
            }

            // TIN surfaces here and grid surfaces further down both map to SURFACE, so the type
            // alone does not tell them apart.
            var srf = quadriGeometry as NDAPI_TinSurface;
            if (srf != null)
            {
                return new QuadriFeature(QuadriType.SURFACE,
                                                inputCurrentTask,
                                                inputFeature,
                                                srf,
                                                clippingMode);
            }

            var point = quadriGeometry as NDAPI_Point;
            if (point != null)
            {
                return new QuadriFeature(QuadriType.POINT,
                                                inputCurrentTask,
                                                inputFeature,
                                                point,
                                                clippingMode);
            }

            var multipoint = quadriGeometry as NDAPI_MultiPoint;
            if (multipoint != null)
            {
                return new QuadriFeature(QuadriType.MULTIPOINT,
                                                inputCurrentTask,
                                                inputFeature,
                                                multipoint,
                                                clippingMode);
            }

            // Polylines become LINE, the type that a LINE combo box filters on.
            var polyline = quadriGeometry as NDAPI_Polyline;
            if (polyline is not null)
            {
                return new QuadriFeature(QuadriType.LINE,
                                                inputCurrentTask,
                                                inputFeature,
                                                polyline,
                                                clippingMode);
            }

            var boundedSolid = quadriGeometry as NDAPI_BoundedSolid;
            if (boundedSolid is not null)
            {
                // A bounded solid is kept only if it has at least one boundary and its first
                // boundary is a TIN or bounded surface; later boundaries are not inspected.
                if (boundedSolid.Boundaries.Count != 0)
                {
                    // Built before the boundary-type check and dropped when that check fails.
                    var boundedGeometry = new QuadriFeature(QuadriType.BOUNDEDSOLID,
                                                                      inputCurrentTask,
                                                                      inputFeature,
                                                                      boundedSolid,
                                                                      clippingMode);
                    if (boundedSolid.Boundaries[0] is NDAPI_TinSurface || boundedSolid.Boundaries[0] is NDAPI_BoundedSurface)
                    {
                        return boundedGeometry;
                    }
                    else
                    {
                        // The message inserts the Feature object itself, so the text shown is
                        // whatever its ToString gives.
                        Error.AppendLine($"Warning: Unsupported boundary in bounded solid. Feature with id: {inputFeature} not imported.");
                    }
                }
                else
                {
                    Error.AppendLine($"Warning: Invalid geometry. Feature with id: {inputFeature} not imported.");
                }
                return null;
            }

            var extrusionSolid = quadriGeometry as NDAPI_ExtrusionSolid;
            if (extrusionSolid != null)
            {
                // Extrusion solids are tagged EXTRUSION here.
                return new QuadriFeature(QuadriType.EXTRUSION,
                                                inputCurrentTask,
                                                inputFeature,
                                                extrusionSolid,
                                                clippingMode);
            }

            var gridSurface = quadriGeometry as NDAPI_GridSurface;
            if (gridSurface != null)
            {
                return new QuadriFeature(QuadriType.SURFACE,
                                                inputCurrentTask,
                                                inputFeature,
                                                gridSurface,
                                                clippingMode);
            }

            // Any geometry type not matched above ends here with a warning and null.
            Error.AppendLine($"Warning: Invalid geometry. Feature with id: {inputFeature} not imported.");
            return null;
        }
    }
}
