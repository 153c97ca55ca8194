// Stand-in for RhinoCommon (Rhino's SDK): units, the active document, the application version and RhinoMath.
using System;

namespace Rhino
{
    public enum UnitSystem
    {
        None,
        Millimeters,
        Centimeters,
        Meters,
        Kilometers,
        Inches,
        Feet,
    }

    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;

        // The factor that turns a length in 'from' units into 'to' units (1 when either is None).
        public static double UnitScale(UnitSystem from, UnitSystem to)
        {
            if (from == UnitSystem.None || to == UnitSystem.None)
            {
                return 1.0;
            }
            return MetersPer(from) / MetersPer(to);
        }

        private static double MetersPer(UnitSystem unit)
        {
            switch (unit)
            {
                case UnitSystem.Millimeters:
                    return 0.001;
                case UnitSystem.Centimeters:
                    return 0.01;
                case UnitSystem.Kilometers:
                    return 1000.0;
                case UnitSystem.Inches:
                    return 0.0254;
                case UnitSystem.Feet:
                    return 0.3048;
                default:
                    return 1.0;
            }
        }
    }

    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();

        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Meters;

        // The plural name of the model units, e.g. "Meters" (the plug-in asks for no singular or abbreviated name).
        public string GetUnitSystemName(bool modelUnits, bool capitalize, bool singular, bool abbreviate)
        {
            string name = ModelUnitSystem.ToString();
            return capitalize ? name : name.ToLowerInvariant();
        }
    }

    public static class RhinoApp
    {
        public static Version Version { get; } = new Version(8, 0, 0, 0);
    }
}

namespace Rhino.DocObjects
{
    // Only here so that the plug-in's using of this namespace resolves.
    internal static class NamespaceAnchor
    {
    }
}
