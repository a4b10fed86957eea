using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class FlyFromMenuTests
    {
        readonly GameStart start;

        public FlyFromMenuTests(GameStart start)
        {
            this.start = start;
        }

        // Frames until the condition holds, ten seconds' worth at most.
        void FramesUntil(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
            {
                Thread.Sleep(16);
                start.Game.RunOneFrame();
            }
        }

        // A key pressed on one frame and let go on the next, as MonoGame's keyboard reports it.
        void Press(Keys key, int times)
        {
            var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (int i = 0; i < times; i++)
            {
                keys.Add(key);
                start.Game.RunOneFrame();
                keys.Remove(key);
                start.Game.RunOneFrame();
            }
        }

        // As a new user flies: Solo; the aircraft page lists the stand-in's aircraft and the menu names the one tapped;
        // the world map's search finds an airport of the aviation database and the menu names the one picked; Fly
        // starts on its runway, heading down it with the engine running; Page Up throttles up and the aircraft rolls,
        // Down pitches up and it lifts off; as many Up put the stick back to neutral, and it flies on in Schiphol's
        // crosswind, climbing with its wings near level for most of a minute.
        [Fact]
        public void SoloFliesTheCataloguesAircraftFromAnAirportSearchedOnTheMapWithTheKeys()
        {
            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                // No aircraft or place picked yet: a situation as the game starts one.
                var situation = core.RunSituation;
                core.RunSituation = new Situation();
                core.ResetWeatherAndTimeConditions();
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = Assert.IsType<MenuPageBase>(container.CurrentPage);

                PageNavigationTests.Tap(menu.UIManager.FindControl("aircraftButton"));
                var aircraftPage = Assert.IsType<AircraftPage>(container.CurrentPage);
                var aircraftList = (GroupedListBox)aircraftPage.UIManager.FindControl("aircraftsListbox");
                start.Game.RunOneFrame();
                PageNavigationTests.Tap(aircraftList, new Vector2(aircraftList.Bounds.Center.X, aircraftList.Bounds.Top + aircraftList.ListItemHeight / 2));
                PageNavigationTests.Tap(aircraftPage.UIManager.FindControl("backButton"));
                Assert.Equal("Aircraft: Trainer", ((Button)menu.UIManager.FindControl("aircraftButton")).Text);

                PageNavigationTests.Tap(menu.UIManager.FindControl("locationButton"));
                var worldMap = Assert.IsType<WorldMapPage>(container.CurrentPage);
                ((TextBlock)worldMap.UIManager.FindControl("searchTextBlock")).Text = "schiphol";
                var results = (ListBox)worldMap.UIManager.FindControl("airportsListBox");
                FramesUntil(() => worldMap.UIManager.FindControl("airportListPanel").Visibility);
                PageNavigationTests.Tap(results, new Vector2(results.Bounds.Center.X, results.Bounds.Top + results.ItemHeight / 2));
                PageNavigationTests.Tap(worldMap.UIManager.FindControl("BackButton"));
                Assert.Same(menu, container.CurrentPage);
                Assert.Equal("Location: Amsterdam Schiphol", ((Button)menu.UIManager.FindControl("locationButton")).Text);

                // The aircraft's packages come down while the menus show.
                FramesUntil(() => AircraftManager.AircraftDataModels.Single().Configuration != null);
                PageNavigationTests.Tap(menu.UIManager.FindControl("okButton"));
                ReplayMenuTests.Unsaved(start, menu);
                var game = Assert.IsType<GamePage>(container.CurrentPage);
                try
                {
                    UserAircraft aircraft = core.Aircraft;
                    Assert.Equal(183.3, aircraft.State.HeadingTrue, 1);
                    Assert.NotEqual(EngineState.Stopped, aircraft.Systems.Engines.Single().EngineState);

                    // The throttle goes up while the ground loads: on a slow machine a frame runs many steps of the
                    // flight, so twenty presses once it rolls could take it into the air before the check.
                    Press(Keys.PageUp, 20);
                    FramesUntil(() => aircraft.EnablePhysics);
                    FramesUntil(() => aircraft.State.GroundSpeed > 20);
                    Assert.True(aircraft.State.IsOnGround);
                    Assert.True(aircraft.State.GroundSpeed > 20);
                    Press(Keys.Down, 7);
                    FramesUntil(() => aircraft.State.AltitudeAGL > 30);
                    Assert.False(aircraft.State.IsOnGround);
                    Assert.True(aircraft.State.VerticalSpeed > 0);
                    Press(Keys.Up, 7);
                    float neutral = aircraft.State.AltitudeAGL;
                    for (int i = 0; i < 5; i++)
                        FramesUntil(() => aircraft.State.IsOnGround);
                    Assert.False(aircraft.State.IsOnGround);
                    Assert.True(aircraft.State.AltitudeAGL > neutral);
                    Assert.InRange(aircraft.State.Bank, -30, 30);
                    Assert.Null(core.Exception);
                }
                finally
                {
                    game.EndFlight();
                    game.Update(0.016f);
                    container.GoBack();
                    core.RunSituation = situation;
                }
            });
        }

        // The world map's airports come in the aviation tiles the game's fetcher asks of the tile server: the tile
        // of an airport's place, at the set's deepest level, holds it there, so a tap on it finds its id.
        [Fact]
        public void TheAviationTileOfAnAirportsPlaceHoldsItForTheMap()
        {
            var aviationData = InfiniteRunwayCore.Instance.AviationDataManager;
            AirportDefinition heathrow = aviationData.GetAirportDefinition("EGLL");
            Alvatec.Framework.Geodesy.LatlonToCubeface(heathrow.Location.LatitudeRad, heathrow.Location.LongitudeRad, out int face, out double u, out double v);
            var key = new Alvatec.Framework.TileKey(face, 13, (int)(u * (1 << 13)), (int)(v * (1 << 13)));
            var data = new Alvatec.Framework.VectorTile[1];

            Assert.True(aviationData.VectorAviationTileFetcher.Fetch(key, data));
            var tile = new MapTilesManager.MapTile { Key = key, Data = data[0] };
            tile.Process();
            Alvatec.Framework.Geodesy.LatLonToWorld(Alvatec.Framework.Ellipsoid.Default, heathrow.Location.LatitudeRad, heathrow.Location.LongitudeRad, 0, out Alvatec.Framework.Vector3D place, out _);
            var found = new List<uint>();
            tile.SearchItems(place, 10, found);
            Assert.Equal("EGLL", aviationData.AirportDefinitions.GetAirportFromId((int)found.Single()).ICAO);
        }
    }
}
