// Stands in for GeoJSON.Net's geometry converter: reads and writes {"type", "coordinates"} objects (RFC 7946).
using System;
using System.Linq;
using GeoJSON.Net.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GeoJSON.Net.Converters
{
    public class GeometryConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IGeometryObject).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var geometry = (IGeometryObject)value;
            new JObject { ["type"] = geometry.Type.ToString(), ["coordinates"] = ToToken(geometry) }.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var json = JObject.Load(reader);
            var coordinates = (JArray)json["coordinates"];
            switch ((string)json["type"])
            {
                case "Point":
                    return new Point(ToPosition(coordinates));
                case "LineString":
                    return ToLine(coordinates);
                case "MultiLineString":
                    return new MultiLineString(coordinates.Select(ToLine));
                case "Polygon":
                    return ToPolygon(coordinates);
                case "MultiPolygon":
                    return new MultiPolygon(coordinates.Select(ToPolygon));
                default:
                    // MultiPoint and GeometryCollection also end here in this stub, though
                    // GeoJSON.Net's converter reads both.
                    throw new JsonSerializationException("Unsupported GeoJSON geometry " + json["type"]);
            }
        }

        private static IPosition ToPosition(JToken token)
        {
            var array = (JArray)token;
            return new Position((double)array[1], (double)array[0], array.Count > 2 ? (double?)array[2] : null);
        }

        private static LineString ToLine(JToken token)
        {
            return new LineString(token.Select(ToPosition));
        }

        private static Polygon ToPolygon(JToken token)
        {
            return new Polygon(token.Select(ToLine));
        }

        private static JToken ToToken(object value)
        {
            switch (value)
            {
                case IPosition p:
                    return p.Altitude.HasValue ? new JArray(p.Longitude, p.Latitude, p.Altitude.Value) : new JArray(p.Longitude, p.Latitude);
                case Point point:
                    return ToToken(point.Coordinates);
                case LineString line:
                    return new JArray(line.Coordinates.Select(ToToken));
                case MultiLineString lines:
                    return new JArray(lines.Coordinates.Select(ToToken));
                case Polygon polygon:
                    return new JArray(polygon.Coordinates.Select(ToToken));
                default:
                    return new JArray(((MultiPolygon)value).Coordinates.Select(ToToken));
            }
        }
    }
}
