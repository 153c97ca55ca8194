/*
 * Wraps a Novapoint feature read from a task as a calculation object, copying its attributes into
 * a dictionary and taking its name from the OBJ_NAME attribute. The constructors record the source
 * task, type and clipping mode, plus either an alignment or a geometry; the parameterless one
 * fills placeholder values. ToString builds a semicolon-separated description, with coordinates
 * for points, followed by the attributes whose keys do not start with OBJ_.
 */
using System.Collections.Generic;
using Vianova.Novapoint.Service.Geometry;
using Rhino;
using Novapoint.Service.TaskConnector;
using System.Text;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriFeature : CalcBasisObject
    {
        public Alignment NTCAlignmentTask;
        public Geometry Geometry { get; private set; }
        public string NTCFeatureName { get; private set; }
        public Task DesignTaskOrigin { get; set; }
        public Task.ClippingMode ClippingMode { get; set; }
        /// <summary>
        /// Keys must be unique, since it is filled with Dictionary.Add, which throws on a repeated
        /// key.
        /// </summary>
        public Dictionary<string, string> AttributesAsDict = new Dictionary<string, string>();
        protected Feature NTCFeature { get; set; }
        public List<QuadriFeature> Children = new List<QuadriFeature>();

        /// <summary>
        /// This constructor leaves Geometry unset, so a POINT built this way falls back to the
        /// plain ToString form.
        /// </summary>
        public QuadriFeature(QuadriType inputType, Task inputTask, Feature inputFeature, Task.ClippingMode inputClippingMode, Alignment inputAlignmentTask)
        {
            SetNTCFeatureAndAttributes(inputFeature);

            DesignTaskOrigin = inputTask;
            QuadriType = inputType;
            ClippingMode = inputClippingMode;
            NTCAlignmentTask = inputAlignmentTask;
        }

        public QuadriFeature(QuadriType inputType, Task inputTask, Feature inputFeature, Geometry geometry, Task.ClippingMode inputClippingMode)
        {
            SetNTCFeatureAndAttributes(inputFeature);

            DesignTaskOrigin = inputTask;
            QuadriType = inputType;
            ClippingMode = inputClippingMode;
            Geometry = geometry;
        }

        public QuadriFeature()
        {
            NTCFeatureName = "NoName";
            AttributesAsDict.Add("OBJ_TYPE_ID", "NoID");
            AttributesAsDict.Add("OBJ_TYPE_NAME", "NoTypeName");
            AttributesAsDict.Add("OBJ_NAME", "NoName");
            AttributesAsDict.Add("OBJ_PHASE", "NoPHASE");
            AttributesAsDict.Add("OBJ_GUID", "NoGUID");
        }

        /// <summary>
        /// NTCFeatureName stays null when the feature has no OBJ_NAME attribute.
        /// </summary>
        private void SetNTCFeatureAndAttributes(Feature inputFeature)
        {
            NTCFeature = inputFeature;
            foreach (var kvp in NTCFeature.Attributes)
            {
                AttributesAsDict.Add(kvp.Key, kvp.Value);
                if (kvp.Key == "OBJ_NAME")
                {
                    NTCFeatureName = kvp.Value;
                }
            }
        }

        public Feature GetParentFeature()
        {
            return NTCFeature;
        }

        /// <summary>
        /// For example a LINE with Id 7, name "Kerb" and attributes Width "0.2" and Note "" gives
        /// "LINE;ID=7;Kerb;&lt;0&gt;0.2;&lt;1&gt;N/A".
        /// </summary>
        public override string ToString()
        {
            if (QuadriType == QuadriType.POINT)
            {
                // Each point coordinate goes through UnitConverter.ScaleNumberFromMeter with the
                // current unit system and prints with three decimals, followed by the active Rhino
                // document's unit name in brackets.
                var point = Geometry as NDAPI_Point;
                if (point != null)
                {
                    var unit = UnitConverter.GetCurrentUnitSystem();
                    return $"{QuadriType.ToString()};ID={NTCFeature.Id};{NTCFeatureName} ({UnitConverter.ScaleNumberFromMeter(point.X, unit):F3}, {UnitConverter.ScaleNumberFromMeter(point.Y, unit):F3}, {UnitConverter.ScaleNumberFromMeter(point.Z, unit):F3})[{RhinoDoc.ActiveDoc.GetUnitSystemName(true, true, false, false)}]{GetAttributesAsFormatString()}";
                }
            }
            return QuadriType.ToString() + ";ID=" + NTCFeature.Id + ";" + NTCFeatureName + GetAttributesAsFormatString();
        }

        /// <summary>
        /// OBJ_ keys are skipped and the counter advances only for kept attributes, so indices run
        /// 0, 1, 2 without gaps; null or empty values print as N/A.
        /// </summary>
        private string GetAttributesAsFormatString()
        {
            StringBuilder sb = new StringBuilder();
            int counter = 0;
            foreach (var attribute in AttributesAsDict)
            {
                if (!attribute.Key.StartsWith("OBJ_"))
                {
                    sb.Append($";<{counter}>");
                    string tempString = attribute.Value;
                    if (string.IsNullOrEmpty(tempString))
                    {
                        tempString = "N/A";
                    }
                    sb.Append(tempString);
                    counter++;
                }
            }
            return sb.ToString();
        }
    }
}
