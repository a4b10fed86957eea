// Stands in for GeoJSON.Net's GeoJSONObjectType (the "type" member of RFC 7946 objects).
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GeoJSON.Net
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum GeoJSONObjectType
    {
        Point,
        MultiPoint,
        LineString,
        MultiLineString,
        Polygon,
        MultiPolygon,
        GeometryCollection,
        Feature,
        FeatureCollection
    }
}
