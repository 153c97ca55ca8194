/*
 * Shared base for the exportable wrappers: each instance owns a fresh Feature whose Geometry
 * subclasses set, whose Attributes AddExportProperties appends to in input order, and which
 * GetFeature exposes. ToString returns Name, which subclasses set to their type.
 */
using System.Collections.Generic;
using Novapoint.Service.TaskConnector;

namespace Quadri_Grasshopper_Connector
{
    public abstract class QuadriObjectCommon
    {
        public QuadriType QuadriType { get; set; }
        public string Name { get; set; } = string.Empty;
        protected Feature NTCFeature { get; set; } = new Feature();
        public List<KeyValuePair<string, string>> InternalProperties = new List<KeyValuePair<string, string>>();

        public void AddExportProperties(List<KeyValuePair<string, string>> inputProperties)
        {
            foreach (var property in inputProperties)
            {
                NTCFeature.Attributes.Add(property);
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public abstract Feature GetFeature();
    }
}
