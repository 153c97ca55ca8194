/*
 * Scales points and single numbers between a Rhino unit system and meters by the factor
 * RhinoMath.UnitScale gives. Points go to meters as NDAPI_Point and come back as Point3d. The
 * three public from-meter overloads take different point types, and all pass their coordinates to
 * one private x, y, z helper that scales each coordinate alone.
 */
using Rhino;
using Rhino.Geometry;
using Vianova.Novapoint.Service;
using Vianova.Novapoint.Service.Geometry;

namespace Quadri_Grasshopper_Connector
{
    /// <summary>
    /// Converts between the units of the active Rhino document and Quadri's meters.
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>
        /// Reads RhinoDoc.ActiveDoc, so it needs an open active document.
        /// </summary>
        public static UnitSystem GetCurrentUnitSystem()
        {
            return RhinoDoc.ActiveDoc.ModelUnitSystem;
        }

        public static NDAPI_Point ConvertPointToMeter(Point3d point, UnitSystem unitSystem)
        {
            return new NDAPI_Point(ScaleNumberToMeter(point.X, unitSystem), ScaleNumberToMeter(point.Y, unitSystem), ScaleNumberToMeter(point.Z, unitSystem));
        }

        public static Point3d ConvertPointFromMeter(NDAPI_Point point, UnitSystem unitSystem)
        {
            return ConvertPointFromMeter(point.X, point.Y, point.Z, unitSystem);
        }

        public static Point3d ConvertPointFromMeter(Vianova.Novapoint.Service.Point point, UnitSystem unitSystem)
        {
            return ConvertPointFromMeter(point.X, point.Y, point.Z, unitSystem);
        }

        public static Point3d ConvertPointFromMeter(PolylineVertex vertex, UnitSystem unitSystem)
        {
            return ConvertPointFromMeter(vertex.X, vertex.Y, vertex.Z, unitSystem);
        }

        private static Point3d ConvertPointFromMeter(double x, double y, double z, UnitSystem unitSystem)
        {
            return new Point3d(ScaleNumberFromMeter(x, unitSystem), ScaleNumberFromMeter(y, unitSystem), ScaleNumberFromMeter(z, unitSystem));
        }

        public static double ScaleNumberToMeter(double number, UnitSystem unitSystem)
        {
            // UnitScale(from, to) is the factor from one unit to the other: in millimeters, 1500 ×
            // 0.001 = 1.5 m.
            return number * RhinoMath.UnitScale(unitSystem, UnitSystem.Meters);
        }

        public static double ScaleNumberFromMeter(double number, UnitSystem unitSystem)
        {
            // The reverse factor: 1.5 m in millimeters is 1.5 × 1000 = 1500.
            return number * RhinoMath.UnitScale(UnitSystem.Meters, unitSystem);
        }
    }
}
