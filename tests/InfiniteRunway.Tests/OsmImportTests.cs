/*
 * Checks that an OSM XML file becomes GeoJSON features: one LineString for each way whose nodes
 * can be resolved, with the way's id and tags as properties. The file goes to a unique temporary
 * path and is deleted in finally, whether the test passes or fails.
 */
using System;
using System.IO;
using Alvatec.InfiniteRunway;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class OsmImportTests
    {
        [Fact]
        public void EachWayBecomesALineOverItsNodesWithItsTags()
        {
            string path = Path.Combine(Path.GetTempPath(), "osm_" + Guid.NewGuid().ToString("N") + ".osm");
            // Way 10 returns to node 1 at the end, so its line has four coordinates. Way 11 refers
            // to only one node that exists.
            File.WriteAllText(path,
                "<osm version=\"0.6\">" +
                "<node id=\"1\" lat=\"51.47\" lon=\"-0.45\"/><node id=\"2\" lat=\"51.471\" lon=\"-0.45\"/><node id=\"3\" lat=\"51.471\" lon=\"-0.449\"/>" +
                "<way id=\"10\"><nd ref=\"1\"/><nd ref=\"2\"/><nd ref=\"3\"/><nd ref=\"1\"/><tag k=\"building\" v=\"hangar\"/><tag k=\"height\" v=\"12\"/></way>" +
                // One known node only: not a line.
                "<way id=\"11\"><nd ref=\"3\"/><nd ref=\"99\"/></way>" +
                "</osm>");
            try
            {
                FeatureCollection collection = OsmToFeatureConverter.Load(path);

                Feature feature = Assert.Single(collection.Features);
                var line = Assert.IsType<LineString>(feature.Geometry);
                Assert.Equal(4, line.Coordinates.Count);
                Assert.Equal(51.471, line.Coordinates[2].Latitude);
                Assert.Equal(-0.449, line.Coordinates[2].Longitude);
                // The id property is a long, hence 10L, while tag values stay strings, as "12" for
                // height shows.
                Assert.Equal(10L, feature.Properties["id"]);
                Assert.Equal("hangar", feature.Properties["building"]);
                Assert.Equal("12", feature.Properties["height"]);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
