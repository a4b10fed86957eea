// Stands in for GeoJSON.Net's FeatureCollection (the top object of a GeoJSON file).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GeoJSON.Net.Feature
{
    public class FeatureCollection
    {
        [JsonProperty("type", Order = 0)]
        public GeoJSONObjectType Type => GeoJSONObjectType.FeatureCollection;

        [JsonProperty("features", Order = 1)]
        public List<Feature> Features { get; private set; } = new List<Feature>();
    }
}
