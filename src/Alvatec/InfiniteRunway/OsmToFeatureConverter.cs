/*
 * Turns an OpenStreetMap XML file into a GeoJSON feature collection. It first indexes each node's
 * latitude and longitude by id, then turns each way into a LineString over the nodes it
 * references, with the way's id and tags as properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Reads an OpenStreetMap XML file: each way becomes a LineString feature over its nodes, with
    /// the way's id and tags (name, height, building, aeroway) as properties.
    /// </summary>
    public static class OsmToFeatureConverter
    {
        public static FeatureCollection Load(string filename)
        {
            XElement osm = XDocument.Load(filename).Root;
            var nodes = new Dictionary<string, IPosition>();
            // If a node id appears twice, the later node wins.
            foreach (XElement node in osm.Elements("node"))
                nodes[(string)node.Attribute("id")] = new Position((double)node.Attribute("lat"), (double)node.Attribute("lon"));

            var collection = new FeatureCollection();
            foreach (XElement way in osm.Elements("way"))
            {
                // References to unknown nodes are dropped, so a way over nodes a, x, b (with x
                // missing) becomes a line a to b.
                var positions = way.Elements("nd").Select(nd => (string)nd.Attribute("ref")).Where(nodes.ContainsKey).Select(id => nodes[id]).ToList();
                // A LineString needs at least two positions.
                if (positions.Count < 2)
                    continue;
                var properties = new Dictionary<string, object> { ["id"] = (long)way.Attribute("id") };
                // A tag keyed "id" overwrites the way's id, and a repeated key keeps its last
                // value.
                foreach (XElement tag in way.Elements("tag"))
                    properties[(string)tag.Attribute("k")] = (string)tag.Attribute("v");
                collection.Features.Add(new Feature(new LineString(positions), properties));
            }
            return collection;
        }
    }
}
