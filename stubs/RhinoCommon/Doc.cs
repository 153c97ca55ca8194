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

        // The name of the model units (this stand-in has no page units), e.g. "Meters", "meter" or "m".
        public string GetUnitSystemName(bool modelUnits, bool capitalize, bool singular, bool abbreviate)
        {
            string name;
            if (abbreviate)
            {
                string[] abbreviations = { "none", "mm", "cm", "m", "km", "in", "ft" };
                name = abbreviations[(int)ModelUnitSystem];
            }
            else
            {
                name = ModelUnitSystem.ToString().ToLowerInvariant();
                if (singular && ModelUnitSystem != UnitSystem.None)
                {
                    name = ModelUnitSystem == UnitSystem.Feet ? "foot" : name.Substring(0, name.Length - 1);
                }
            }
            return capitalize ? char.ToUpperInvariant(name[0]) + name.Substring(1) : name;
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
