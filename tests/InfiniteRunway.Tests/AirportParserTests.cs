/*
 * Feeds a small X-Plane airport data text, with one airport row, two runways, a ramp start with a
 * metadata row and a taxiway pavement, to XPlaneDatabaseParser through a temporary file, then
 * checks the parsed airport. Each test parses the file afresh through Parse, so no parsed state is
 * shared between tests. One test parses under a German culture to check that dot decimals are read
 * independently of the user's culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Tools.AirportParser;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class AirportParserTests
    {
        // Runway 36/18 runs 0.01 degrees along the meridian 20 E, runway 09/27 0.01 degrees along the
        // equator; both are R * 0.01 * pi / 180 long on the mean-radius sphere, R = (2a + b) / 3.
        private const string AirportFile =
            "I\n1100 Version\n\n" +
            "1 1000 0 0 KTST Test Field\n" +
            "100 30.00 1 0 0.25 0 1 0 36 10.000 20.000 0 0 1 0 0 0 18 10.010 20.000 0 0 1 0 0 0\n" +
            "100 45.00 2 0 0.25 1 1 0 09 0.000 30.000 0 0 1 0 0 0 27 0.000 30.010 0 0 1 0 0 0\n" +
            "1300 10.005 20.001 90.5 gate heavy|jets Gate A1\n" +
            "1301 E airline\n" +
            "110 1 0.25 150.00 Taxiway A\n" +
            "111 10.001 20.001\n" +
            "111 10.002 20.001\n" +
            "113 10.002 20.002\n" +
            "99\n";

        /// <summary>
        /// (2 × 6378137 + 6356752.314245) / 3 = 6371008.77 m, times 0.01 × π / 180, gives a runway
        /// length of about 1111.95 m, compared below to whole metres.
        /// </summary>
        private static readonly double RunwayLength = (2.0 * 6378137.0 + 6356752.314245) / 3.0 * 0.01 * Math.PI / 180.0;

        private static ParserAirportDefinition Parse()
        {
            // A new GUID in the temp file name keeps parallel runs apart; the finally block
            // deletes the file even if parsing throws.
            string path = Path.Combine(Path.GetTempPath(), "apt_" + Guid.NewGuid().ToString("N") + ".dat");
            File.WriteAllText(path, AirportFile);
            try
            {
                var parser = new XPlaneDatabaseParser();
                parser.LoadAirport(path);
                // Single fails the test unless the file yields exactly one airport.
                return parser.GetAirports().Single();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RunwaysGetEndsHeadingsAndLengths()
        {
            var airport = Parse();
            Assert.Equal("KTST", airport.ICAO);
            Assert.Equal("Test Field", airport.Name);
            // The airport row's elevation 1000 ft is expected in metres: 1000 × 0.3048 = 304.8.
            Assert.Equal(304.8, airport.Location.Altitude, 3);
            Assert.Equal(2, airport.Runways.Count);

            // Ends are ordered by heading, each heading pointing at the opposite end.
            var northSouth = airport.Runways[0];
            Assert.Equal(new[] { "36", "18" }, northSouth.RunwayEnds.Select(e => e.Identifier));
            // End 36 at latitude 10.000 points north to end 18 at 10.010, so heading 0; end 18
            // points back, heading 180.
            Assert.Equal(0.0, northSouth.RunwayEnds[0].Heading, 3);
            Assert.Equal(180.0, northSouth.RunwayEnds[1].Heading, 3);
            Assert.Equal(10.0, northSouth.RunwayEnds[0].Location.Latitude, 5);
            Assert.Equal(RunwayLength, northSouth.Length, 0);
            // The runway row's first value, 30.00, becomes the width.
            Assert.Equal(30.0f, northSouth.Width);

            var eastWest = airport.Runways[1];
            Assert.Equal(new[] { "09", "27" }, eastWest.RunwayEnds.Select(e => e.Identifier));
            Assert.Equal(90.0, eastWest.RunwayEnds[0].Heading, 3);
            Assert.Equal(270.0, eastWest.RunwayEnds[1].Heading, 3);
            Assert.Equal(RunwayLength, eastWest.Length, 0);

            // The airport sits at the mean of the four runway ends: (10 + 10.01 + 0 + 0) / 4.
            Assert.Equal(5.0025, airport.Location.Latitude, 4);
            Assert.Equal(25.0025, airport.Location.Longitude, 4);
        }

        // A user whose language writes decimal commas still gets the file's dot decimals.
        [Fact]
        public void ACommaDecimalLanguageReadsTheSameRunwayEnds()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The second end of the first runway is 18, written as 10.010 and 20.000 in the
                // file.
                var end = Parse().Runways[0].RunwayEnds[1];
                Assert.Equal(10.01, end.Location.Latitude, 5);
                Assert.Equal(20.0, end.Location.Longitude, 5);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RampStartTakesTypeEquipmentAndSizeFromItsMetadataRow()
        {
            var start = Parse().StartLocations.Single();
            Assert.Equal("Gate A1", start.Name);
            Assert.Equal(90.5f, start.Orientation);
            Assert.Equal(RampStartType.Gate, start.StartType);
            // Heavy and Jets from "heavy|jets" are combined as flags and compared as a byte.
            Assert.Equal((byte)(RampEquipmentType.Heavy | RampEquipmentType.Jets), start.EquipmentTypes);
            // Size letters move up one step: E becomes F.
            Assert.Equal(RampSize.F, start.Size);
            Assert.Equal(RampOperationType.Airline, start.OperationType);
        }

        [Fact]
        public void TaxiwayShapeKeepsItsNodesUntilTheNextRow()
        {
            var shape = Parse().LatLonPavements.Single();
            Assert.Equal("Taxiway A", shape.Name);
            // The expected name and Asphalt surface come from the 110 row that opens the shape.
            Assert.Equal(SurfaceType.Asphalt, shape.SurfaceType);
            // The two 111 rows give plain nodes and the 113 row ends the shape as an implicit
            // loop-closing node at 10.002, 20.002.
            Assert.Equal(new[] { NodeType.Node, NodeType.Node, NodeType.ImplicitLoopCloseNode }, shape.Points.Select(p => p.NodeType));
            Assert.Equal(10.002, shape.Points[2].Location.Latitude, 6);
            Assert.Equal(20.002, shape.Points[2].Location.Longitude, 6);
        }
    }
}
