// Stands in for GeoJSON.Net's geometry objects (Point, LineString, MultiLineString, Polygon, MultiPolygon).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GeoJSON.Net.Converters;
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    [JsonConverter(typeof(GeometryConverter))]
    public interface IGeometryObject
    {
        GeoJSONObjectType Type { get; }
    }

    public class Point : IGeometryObject
    {
        public Point(IPosition coordinates)
        {
            Coordinates = coordinates;
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.Point;
        public IPosition Coordinates { get; }
    }

    public class LineString : IGeometryObject
    {
        public LineString(IEnumerable<IPosition> coordinates)
        {
            Coordinates = coordinates.ToList().AsReadOnly();
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.LineString;
        public ReadOnlyCollection<IPosition> Coordinates { get; }
    }

    public class MultiLineString : IGeometryObject
    {
        public MultiLineString(IEnumerable<LineString> coordinates)
        {
            Coordinates = coordinates.ToList().AsReadOnly();
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.MultiLineString;
        public ReadOnlyCollection<LineString> Coordinates { get; }
    }

    /// <summary>
    /// The first ring is the outline, the others are holes; each ring repeats its first position last.
    /// </summary>
    public class Polygon : IGeometryObject
    {
        public Polygon(IEnumerable<LineString> coordinates)
        {
            // Rings are kept unchecked in this stub, unlike GeoJSON.Net, whose Polygon throws
            // ArgumentException unless every ring is a closed LineString of four or more
            // positions.
            Coordinates = coordinates.ToList().AsReadOnly();
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.Polygon;
        public ReadOnlyCollection<LineString> Coordinates { get; }
    }

    public class MultiPolygon : IGeometryObject
    {
        public MultiPolygon(IEnumerable<Polygon> coordinates)
        {
            Coordinates = coordinates.ToList().AsReadOnly();
        }

        public GeoJSONObjectType Type => GeoJSONObjectType.MultiPolygon;
        public ReadOnlyCollection<Polygon> Coordinates { get; }
    }
}
