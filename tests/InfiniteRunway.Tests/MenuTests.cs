using System.Collections.Generic;
using System.Reflection;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameStart start;

        public MenuTests(GameStart start)
        {
            this.start = start;
        }

        // Solo on the main menu opens the flight menu; its location button opens the world map, and
        // the start picked there names the menu's location when it shows again.
        [Fact]
        public void SoloOpensTheFlightMenuWhoseLocationIsTheStartPickedOnTheWorldMap()
        {
            start.AsUIThread(() =>
            {
                // No aircraft is chosen yet: the menu names the catalogue's first.
                var catalogue = AircraftManager.AircraftDataModels;
                AircraftManager.AircraftDataModels = new List<AircraftDataModel> { new AircraftDataModel { Name = "Cub" } };
                var container = WindowContainer.Instance;
                var intro = Assert.IsType<IntroPage>(container.CurrentPage);
                PageNavigationTests.Tap(intro.UIManager.FindControl("soloButton"));
                var menu = Assert.IsType<MenuPageBase>(container.CurrentPage);

                Assert.Equal("Aircraft: Cub", ((Button)menu.UIManager.FindControl("aircraftButton")).Text);

                PageNavigationTests.Tap(menu.UIManager.FindControl("locationButton"));
                var worldMap = Assert.IsType<WorldMapPage>(container.CurrentPage);
                var map = (MapControl)typeof(WorldMapPage).GetField("mapControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(worldMap);
                var parking = new StartLocation { Name = "A12" };
                var airport = new AirportDefinition { ICAO = "LSZH", Name = "Zurich" };
                map.SelectedItem = new MapControl.StartLocation { Airport = airport, StartLoc = parking };

                container.GoBack();
                Assert.Same(menu, container.CurrentPage);
                Assert.Same(airport, InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition);
                Assert.Equal("Location: Zurich", ((Button)menu.UIManager.FindControl("locationButton")).Text);
                container.GoBack();
                AircraftManager.AircraftDataModels = catalogue;
            });
        }

        // The menu's aircraft button opens the aircraft page; the aircraft tapped there is the situation's, and the
        // menu names it when it shows again.
        [Fact]
        public void TheAircraftTappedOnTheAircraftPageIsTheOneTheMenuNames()
        {
            start.AsUIThread(() =>
            {
                var catalogue = AircraftManager.AircraftDataModels;
                var situation = InfiniteRunwayCore.Instance.RunSituation;
                InfiniteRunwayCore.Instance.RunSituation = new Situation();
                InfiniteRunwayCore.Instance.ResetWeatherAndTimeConditions();
                var beaver = new AircraftDataModel { Name = "Beaver" };
                AircraftManager.AircraftDataModels = new List<AircraftDataModel> { new AircraftDataModel { Name = "Cub" }, beaver };
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = Assert.IsType<MenuPageBase>(container.CurrentPage);

                PageNavigationTests.Tap(menu.UIManager.FindControl("aircraftButton"));
                var page = Assert.IsType<AircraftPage>(container.CurrentPage);
                var list = (GroupedListBox)page.UIManager.FindControl("aircraftsListbox");
                start.Game.RunOneFrame();
                list.Update(0);
                PageNavigationTests.Tap(list, new Vector2(list.Bounds.Center.X, list.Bounds.Top + list.ListItemHeight * 3 / 2));
                Assert.Same(beaver, InfiniteRunwayCore.Instance.CurrentSituation.AircraftModel);

                PageNavigationTests.Tap(page.UIManager.FindControl("backButton"));
                Assert.Same(menu, container.CurrentPage);
                Assert.Equal("Aircraft: Beaver", ((Button)menu.UIManager.FindControl("aircraftButton")).Text);
                container.GoBack();
                AircraftManager.AircraftDataModels = catalogue;
                InfiniteRunwayCore.Instance.RunSituation = situation;
            });
        }

        // In multiplayer the server dictates the aircraft and the location, whatever the situation holds.
        [Fact]
        public void MultiplayerOpensTheMenuWhoseAircraftAndLocationAreTheServers()
        {
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                var intro = Assert.IsType<IntroPage>(container.CurrentPage);
                PageNavigationTests.Tap(intro.UIManager.FindControl("multiplayerButton"));
                var menu = Assert.IsType<MultiplayerMenuPage>(container.CurrentPage);

                Assert.Equal("Aircraft: AS PER SERVER", ((Button)menu.UIManager.FindControl("aircraftButton")).Text);
                Assert.Equal("Location: AS PER SERVER", ((Button)menu.UIManager.FindControl("locationButton")).Text);
                container.GoBack();
            });
        }
    }
}
