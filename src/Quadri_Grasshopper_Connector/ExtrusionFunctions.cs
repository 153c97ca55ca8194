/*
 * Builds NDAPI extrusion solids from a cross-section profile and a path line string. Each
 * SetExtrusionSolid overload puts the ring geometry (circle or line string, picked by RingType)
 * into a new bounded surface, sets that surface's representation point to the origin, adds the
 * surface as the solid's shell and sets the path as the extrusion curve. The out flag res reports
 * whether every ring given had a recognised type, and the solid is returned either way.
 * CreateOuterRing turns Rhino points into an NDAPI line string that can serve as a ring or a path,
 * and SetExtrusion forwards to the two-ring overload.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Vianova.Novapoint.NDAPI;
using Vianova.Novapoint.Service.Geometry;

namespace Quadri_Grasshopper_Connector
{
    public static class ExtrusionFunctions
    {
        /// <summary>
        /// The profile is an outer boundary with one hole; res is true only if both rings have a
        /// handled type. For example, inner CIRCLE with outer LINESTRING gives true, but an inner
        /// ring of any other type leaves InnerRings empty and res false.
        /// </summary>
        public static NDAPI_ExtrusionSolid SetExtrusionSolid(ExtrudeRing innerRing, ExtrudeRing outerRing, NDAPI_LineString inputPath, out bool res)
        {
            res = false;
            bool innerRingOk = false;
            bool outerRingOk = false;
            NDAPI_ExtrusionSolid extrusion = new NDAPI_ExtrusionSolid();
            NDAPI_BoundedSurface surface = new NDAPI_BoundedSurface();

            if (innerRing.RingType == RingType.CIRCLE)
            {
                surface.InnerRings.Add(innerRing.Circle);
                innerRingOk = true;
            }
            else if (innerRing.RingType == RingType.LINESTRING)
            {
                surface.InnerRings.Add(innerRing.LineString);
                innerRingOk = true;
            }

            if (outerRing.RingType == RingType.LINESTRING)
            {
                surface.OuterRing = outerRing.LineString;
                outerRingOk = true;
            }
            else if (outerRing.RingType == RingType.CIRCLE)
            {
                surface.OuterRing = outerRing.Circle;
                outerRingOk = true;
            }
            
            if (outerRingOk && innerRingOk)
            {
                res = true;
            }

            // The representation point is fixed at the origin and is not taken from the ring
            // coordinates.
            surface.RepresentationPoint = new NDAPI_Point(0, 0, 0);
            extrusion.ExtrusionCurve = inputPath;
            extrusion.AddShell(surface);
            return extrusion;
        }

        /// <summary>
        /// Variant for a profile without a hole, so res depends only on the outer ring's type.
        /// </summary>
        public static NDAPI_ExtrusionSolid SetExtrusionSolid(ExtrudeRing outerRing, NDAPI_LineString inputPath, out bool res)
        {
            res = false;
            bool outerRingOk = false;
            NDAPI_ExtrusionSolid extrusion = new NDAPI_ExtrusionSolid();
            NDAPI_BoundedSurface surface = new NDAPI_BoundedSurface();

            if (outerRing.RingType == RingType.LINESTRING)
            {
                surface.OuterRing = outerRing.LineString;
                outerRingOk = true;
            }
            else if (outerRing.RingType == RingType.CIRCLE)
            {
                surface.OuterRing = outerRing.Circle;
                outerRingOk = true;
            }

            if (outerRingOk)
            {
                res = true;
            }

            surface.RepresentationPoint = new NDAPI_Point(0, 0, 0);
            extrusion.ExtrusionCurve = inputPath;
            extrusion.AddShell(surface);
            return extrusion;
        }

        /// <summary>
        /// One NDAPI point is added per Point3d, in list order, and no closing point is appended.
        /// An empty list gives an empty line string.
        /// </summary>
        public static NDAPI_LineString CreateOuterRing(List<Point3d> inputList)
        {
            NDAPI_LineString outerRing = new NDAPI_LineString();

            foreach (Point3d point in inputList)
            {
                outerRing.Points.Add(new NDAPI_Point(point.X, point.Y, point.Z));
            }

            return outerRing;
        }

        /// <summary>
        /// Returns the same solid and res as the two-ring SetExtrusionSolid.
        /// </summary>
        public static NDAPI_ExtrusionSolid SetExtrusion(ExtrudeRing innerRing, ExtrudeRing outerRing, NDAPI_LineString inputPath, out bool res)
        {
            return SetExtrusionSolid(innerRing, outerRing, inputPath, out res);
        }
    }
}
