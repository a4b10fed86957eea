using System;
using System.Collections.Generic;
using System.Reflection;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("UI")]
    public class MapTests : IClassFixture<UIGraphics>
    {
        // WGS84 mean radius (2a + b) / 3.
        const double MeanRadius = 6371008.771415;

        // The map looks straight down, north up, from 10000 m over 47N 8E through a vertical field
        // of view of 45 deg onto an 800x600 control: a ground point d m from the centre shows
        // d / 10000 / tan(22.5 deg) * 300 px from it, 72.43 px for 1000 m (the earth's curve
        // lowers it 0.08 m, nothing on screen).
        [Fact]
        public void CoordinatesShowWhereThePerspectiveFromTheCameraPutsThemAndScreenPointsMapBack()
        {
            var camera = new OrbitCamera();
            Geodesy.LatLonToNormal(47 * Math.PI / 180, 8 * Math.PI / 180, out camera.CenterLocation);
            camera.Altitude = 10000;
            camera.UpdateTransform();
            var map = MapTilesManager.Instance;
            map.Update(0, new Rectangle(0, 0, 800, 600), camera);

            double offset = 1000.0 / 10000 / Math.Tan(Math.PI / 8) * 300;
            double north = 47 + 1000 / MeanRadius * 180 / Math.PI;
            double east = 8 + 1000 / (MeanRadius * Math.Cos(47 * Math.PI / 180)) * 180 / Math.PI;
            AssertNear(400, 300, map.ToMap(47, 8, out float opacity));
            Assert.Equal(1f, opacity);
            AssertNear(400, 300 - offset, map.ToMap(north, 8, out opacity));
            AssertNear(400 + offset, 300, map.ToMap(47, east, out opacity));

            Assert.True(map.FromMap(400, 300, out Vector3D world));
            Geodesy.WorldToLatLon(Ellipsoid.Default, ref world, out double latitude, out double longitude, out double altitude);
            Assert.Equal(47, latitude * 180 / Math.PI, 6);
            Assert.Equal(8, longitude * 180 / Math.PI, 6);
            Assert.True(map.FromMap(123, 456, out world));
            AssertNear(123, 456, map.ToMap(world, out opacity));
        }

        // A map tile's items are markers at offsets from the tile centre in 1/Multiplier face
        // units: tile (1, 0) of level 1 on face 2 spans u 0.5..1, v 0..0.5, so offsets (0, 0) and
        // (250, 0) at 1000 a unit lie at face (0.75, 0.25) and (1.0, 0.25). Hidden navaids are
        // not found.
        [Fact]
        public void MapTileItemsAreFoundWhereTheirFaceOffsetsPutThem()
        {
            var layers = new VectorLayer[(int)VectorLayer.Layers.Total];
            layers[(int)VectorLayer.Layers.MapItems] = new VectorLayer
            {
                Vertices = new[] { 0, 0, 250, 0 },
                Commands = new[] { VectorLayer.CommandType.Marker, VectorLayer.CommandType.Marker },
                CommandOffsets = new uint[] { 1, 1 },
                AttributeKeys = new[] { (byte)Alvatec.Framework.VectorDataAttribute.Id, (byte)Alvatec.Framework.VectorDataAttribute.Name, (byte)Alvatec.Framework.VectorDataAttribute.IconType },
                AttributeValues = new object[] { 7u, "LSZH", (int)IconType.ToweredAirport, 9u, "ZUE", (int)IconType.VOR },
                Attributes = new uint[] { 0, 0, 1, 1, 2, 2, 0, 3, 1, 4, 2, 5 },
                AttributeOffsets = new uint[] { 6, 6 },
            };
            var tile = new MapTilesManager.MapTile { Key = new TileKey(2, 1, 1, 0), Data = new VectorTile { Layers = layers, Multiplier = 1000, U = 0.5, V = 0, Face = 2 } };
            tile.Process();
            var settings = new MapControl.MapSettings { ShowNavaids = true };
            tile.FillAttribs(null, null, ref settings);
            Geodesy.CubefaceToWorld(Ellipsoid.Default, 2, 0.75, 0.25, 0, out Vector3D airport);
            Geodesy.CubefaceToWorld(Ellipsoid.Default, 2, 1.0, 0.25, 0, out Vector3D vor);

            var found = new List<uint>();
            tile.SearchItems(airport, 1, found);
            tile.SearchItems(vor, 1, found);
            Assert.Equal(new uint[] { 7, 9 }, found);

            settings.ShowNavaids = false;
            tile.FillAttribs(null, null, ref settings);
            found.Clear();
            tile.SearchItems(vor, 1, found);
            Assert.Empty(found);
        }

        static void AssertNear(double x, double y, Vector2 screen)
        {
            Assert.Equal(x, screen.X, 0.5);
            Assert.Equal(y, screen.Y, 0.5);
        }

        // Picking a parking spot, then the far end of the runway, on the world map hands each on
        // as the start location: its airport, name and place, parking or which runway end.
        [Fact]
        public void PickingAStartLocationOnTheMapHandsItOn()
        {
            var parking = new Alvatec.InfiniteRunway.StartLocation { Name = "A12", Location = new Coordinate(8.55, 47.45, 0) };
            var low = new RunwayEndDefinition { Identifier = "14", Location = new Coordinate(8.54, 47.47, 0) };
            var high = new RunwayEndDefinition { Identifier = "32", Location = new Coordinate(8.57, 47.45, 0) };
            var airport = new AirportDefinition { ICAO = "LSZH" };
            airport.StartLocations.Add(parking);
            airport.Runways.Add(new RunwayDefinition { RunwayEnds = new[] { low, high } });

            // The map's camera tells the core when it shows the aircraft and starts over the
            // simulation's aircraft (none here); the search asks the core's aviation data (not
            // loaded here) for airports.
            ApplicationSettings.Instance ??= new ApplicationSettings();
            SimInterface.Instance ??= new SimInterface();
            var core = new InfiniteRunwayCore(null);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => core.AviationDataManager != null, 5000));
            var page = new WorldMapPage();
            var map = (MapControl)typeof(WorldMapPage).GetField("mapControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

            map.SelectedItem = new MapControl.StartLocation { Airport = airport, StartLoc = parking };
            Assert.Equal("LSZH", page.StartLocation.AirportIdentifier);
            Assert.Equal("A12", page.StartLocation.Name);
            Assert.Equal(parking.Location, page.StartLocation.Location);
            Assert.True(page.StartLocation.IsParking);

            map.SelectedItem = new MapControl.StartLocation { Airport = airport, StartLoc = high };
            Assert.Equal("32", page.StartLocation.Name);
            Assert.Equal(high.Location, page.StartLocation.Location);
            Assert.Equal(RunwayEnd.High, page.StartLocation.RunwayEnd);
            Assert.False(page.StartLocation.IsParking);
        }
    }
}
