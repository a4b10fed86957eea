// Stands in for GeoJSON.Net's Feature: a geometry with free properties and an optional id.
using System.Collections.Generic;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;

namespace GeoJSON.Net.Feature
{
    /// <summary>
    /// Read properties hold long, double, string or bool for JSON values, JObject or JArray otherwise.
    /// </summary>
    public class Feature
    {
        public Feature(IGeometryObject geometry, IDictionary<string, object> properties = null, string id = null)
        {
            Geometry = geometry;
            Properties = properties ?? new Dictionary<string, object>();
            Id = id;
        }

        [JsonProperty("type", Order = 0)]
        public GeoJSONObjectType Type => GeoJSONObjectType.Feature;

        [JsonProperty("id", Order = 1, NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; }

        [JsonProperty("geometry", Order = 2)]
        public IGeometryObject Geometry { get; }

        [JsonProperty("properties", Order = 3)]
        public IDictionary<string, object> Properties { get; }
    }
}
