// Stand-in for Novapoint/Quadri (task connector API): tasks, queries and features of the in-memory Quadri model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Vianova.Novapoint.Service.Geometry;
using Vianova.Novapoint.Service.TaskType;

namespace Novapoint.Service.TaskConnector
{
    public class Task
    {
        public enum ClippingMode
        {
            NoClipping,
            ReferenceLink,
            PolygonOnlyPlan,
            ClippingModeNone,
            NDAPI_QL_All_CalcBasis = NoClipping,
            NDAPI_QL_Lines_CalcBasis = ReferenceLink,
            NDAPI_QL_Surfaces_CalcBasis = PolygonOnlyPlan
        }

        public enum DeleteMode
        {
            DeleteChildTasks
        }

        private static int lastId;
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        public int ID { get; } = ++lastId;
        public Guid GUID { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = "";
        public string ToolType { get; set; } = "";
        public ReservationStatus Status { get; set; }
        public List<Task> ChildTasks { get; } = new List<Task>();
        public List<Feature> ResultFeatures { get; } = new List<Feature>();

        public void SetProperty(string key, string value)
        {
            properties[key] = value;
        }

        public string GetProperty(string key)
        {
            return properties.TryGetValue(key, out var value) ? value : null;
        }

        public virtual List<Feature> GetResultFeatures()
        {
            return new List<Feature>(ResultFeatures);
        }

        public virtual Alignment GetAlignment()
        {
            throw new InvalidOperationException($"Task '{Name}' is not an alignment design task.");
        }

        public void Delete(DeleteMode mode)
        {
            ChildTasks.Clear();
            ResultFeatures.Clear();
        }

        /// <summary>
        /// Adds a copy of the feature to the task's results, with a new Id unique in the model.
        /// </summary>
        public void CreateFeature(Session session, Feature feature)
        {
            if (session == null || !session.IsStartedOn(this))
            {
                throw new InvalidOperationException($"No session is started on task '{Name}'.");
            }
            var ids = QuadriModel.AllTasks().SelectMany(t => t.ResultFeatures).Select(f => f.Id);
            var created = feature.Copy();
            created.Id = ids.DefaultIfEmpty(0).Max() + 1;
            ResultFeatures.Add(created);
        }
    }

    public class GeneralDesignTask : Task
    {
        public GeneralDesignTask()
        {
            ToolType = "GeneralDesign";
        }

        public Query CalculationBasisQuery { get; set; } = new Query();

        /// <summary>
        /// Copies of the calculation basis's features with their OBJ_ attributes only, each geometry wrapped in a multi geometry:
        /// every feature for the All mode, polylines for the Lines mode, surfaces for the Surfaces mode.
        /// </summary>
        public List<Feature> GetClippedFeaturesFromInputQuery(ClippingMode mode)
        {
            var result = new List<Feature>();
            foreach (var feature in CalculationBasisQuery.SelectedFeatures())
            {
                bool selected = mode switch
                {
                    ClippingMode.NDAPI_QL_Lines_CalcBasis => feature.Geometry is NDAPI_Polyline,
                    ClippingMode.NDAPI_QL_Surfaces_CalcBasis => feature.Geometry is NDAPI_Surface,
                    _ => true
                };
                if (selected)
                {
                    var copy = feature.Copy();
                    copy.Attributes.RemoveAll(a => !a.Key.StartsWith("OBJ_"));
                    var multiGeometry = new NDAPI_MultiGeometry();
                    multiGeometry.AddGeometry(feature.Geometry);
                    copy.Geometry = multiGeometry;
                    result.Add(copy);
                }
            }
            return result;
        }
    }

    public class CollectionTask : Task
    {
        public CollectionTask()
        {
            ToolType = "Collection";
        }

        public Query SelectionQuery { get; set; } = new Query();

        public override List<Feature> GetResultFeatures()
        {
            return SelectionQuery.SelectedFeatures();
        }
    }

    public class AlignmentDesignTask : Task
    {
        private readonly Alignment alignment;

        public AlignmentDesignTask(Alignment alignment)
        {
            ToolType = "AlignmentDesign";
            this.alignment = alignment;
            alignment.Task = this;
        }

        public override Alignment GetAlignment()
        {
            return alignment;
        }
    }

    public class Query
    {
        public List<Task> SelectedTasks { get; set; } = new List<Task>();

        internal List<Feature> SelectedFeatures()
        {
            return SelectedTasks.SelectMany(t => t.GetResultFeatures()).ToList();
        }

        public FeatureSet GetResultFeaturesWithAttributesAsStrings()
        {
            return new FeatureSet(SelectedFeatures().Select(f => f.Copy()));
        }

        public FeatureSet GetResultFeatures(bool clipped, bool withGeometry, bool attributesAsIds)
        {
            return new FeatureSet(SelectedFeatures().Select(f => f.Copy()));
        }
    }

    public class Feature
    {
        public int Id { get; set; }
        public List<KeyValuePair<string, string>> Attributes { get; } = new List<KeyValuePair<string, string>>();
        public Geometry Geometry { get; set; }

        internal Feature Copy()
        {
            var copy = new Feature { Id = Id, Geometry = Geometry };
            copy.Attributes.AddRange(Attributes);
            return copy;
        }
    }

    public class FeatureSet : IEnumerable<Feature>
    {
        private readonly List<Feature> features;

        internal FeatureSet(IEnumerable<Feature> features)
        {
            this.features = features.ToList();
        }

        public int Count => features.Count;

        public Feature this[int index] => features[index];

        public IEnumerator<Feature> GetEnumerator()
        {
            return features.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
