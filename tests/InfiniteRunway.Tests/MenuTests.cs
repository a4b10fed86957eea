/*
 * Drives the game's flight menu through its UI on the UI thread. Each test taps controls found by
 * name, checks which page WindowContainer shows, and reads back the labels the menu writes. Shared
 * global state is swapped in at the start of a test and restored before it returns, so the next
 * test in the collection sees what it expects: the aircraft catalogue, the run situation, the
 * application settings and the cloud session. Reflection reaches the world map's private map
 * control and the game's non-public LoadSettings. Every test leaves with GoBack from the menu, and
 * two of them assert the intro page as their starting point.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using RenleLix.Cloud.Multiplayer.Shared;
using Xunit;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one at a time and hands them the same fixture, which
    /// matters here because every test mutates singletons.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// The shared fixture: AsUIThread runs a test body on the game's UI thread, and Game and
        /// Server give the running game and its server side.
        /// </summary>
        readonly GameStart start;

        /// <summary>
        /// xUnit injects the collection's GameStart fixture.
        /// </summary>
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
                // With a one-model catalogue, "Cub" is the only name the menu can show. The real
                // list is saved just above and put back at the end.
                AircraftManager.AircraftDataModels = new List<AircraftDataModel> { new AircraftDataModel { Name = "Cub" } };
                var container = WindowContainer.Instance;
                // The test assumes the previous test left the container on the intro page.
                var intro = Assert.IsType<IntroPage>(container.CurrentPage);
                PageNavigationTests.Tap(intro.UIManager.FindControl("soloButton"));
                var menu = Assert.IsType<MenuPageBase>(container.CurrentPage);

                Assert.Equal("Aircraft: Cub", ((Button)menu.UIManager.FindControl("aircraftButton")).Text);

                PageNavigationTests.Tap(menu.UIManager.FindControl("locationButton"));
                var worldMap = Assert.IsType<WorldMapPage>(container.CurrentPage);
                // mapControl is private, so it is read by reflection to set a selection as the
                // map's own UI would.
                var map = (MapControl)typeof(WorldMapPage).GetField("mapControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(worldMap);
                var parking = new StartLocation { Name = "A12" };
                var airport = new AirportDefinition { ICAO = "LSZH", Name = "Zurich" };
                // Setting SelectedItem is the pick. The asserts after GoBack show it reached the
                // current situation's start location.
                map.SelectedItem = new MapControl.StartLocation { Airport = airport, StartLoc = parking };

                // The first GoBack leaves the map and shows the menu again with its location label
                // rewritten. The second GoBack, at the end, leaves the menu.
                container.GoBack();
                Assert.Same(menu, container.CurrentPage);
                // Same instance, not just equal: the situation holds the very AirportDefinition
                // the map item carried.
                Assert.Same(airport, InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition);
                Assert.Equal("Location: Zurich", ((Button)menu.UIManager.FindControl("locationButton")).Text);
                container.GoBack();
                AircraftManager.AircraftDataModels = catalogue;
            });
        }

        // The start picked on the world map is kept with the settings when a flight ends: read back as the game reads
        // them when it starts again, the menu names its airport and the start is on its runway. A start whose place
        // was cleared is read back as none, so Fly asks for a location.
        [Fact]
        public void TheStartPickedOnTheMapIsKeptWithTheSettingsAcrossARestart()
        {
            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                var settings = ApplicationSettings.Instance;
                var container = WindowContainer.Instance;
                // LoadSettings is non-public. It is invoked by reflection to read the settings
                // back as the game does when it starts.
                MethodInfo loadSettings = typeof(InfiniteRunwayGame).GetMethod("LoadSettings", BindingFlags.NonPublic | BindingFlags.Instance);
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("locationButton"));
                var map = (MapControl)typeof(WorldMapPage).GetField("mapControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(container.CurrentPage);
                // Unlike the first test, the selection here is a whole airport definition. The
                // start derived from it is captured from RunSituation before leaving the menu.
                map.SelectedItem = core.AviationDataManager.GetAirportDefinition("EHAM");
                SituationStartLocation picked = core.RunSituation.StartLocation;
                container.GoBack();
                container.GoBack();

                // EndGame then LoadSettings is a save-and-reload round trip. The reloaded start
                // must be a new object that matches on location, runway end and runway text.
                core.EndGame(null);
                loadSettings.Invoke(start.Game, null);
                SituationStartLocation kept = core.RunSituation.StartLocation;
                Assert.NotSame(picked, kept);
                Assert.Equal(picked.Location, kept.Location);
                Assert.Equal(picked.RunwayEnd, kept.RunwayEnd);
                // Runway definitions are compared by their ToString text, not by reference or
                // Equals.
                Assert.Equal(picked.RunwayDefinition.ToString(), kept.RunwayDefinition.ToString());
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                // The label shows the airport's name as the aviation data holds it for EHAM.
                Assert.Equal("Location: Amsterdam Schiphol", ((Button)container.CurrentPage.UIManager.FindControl("locationButton")).Text);
                container.GoBack();

                // Clearing the kept start's place and making a second round trip makes the reload
                // yield a null start location.
                kept.ResetLocation();
                core.EndGame(null);
                loadSettings.Invoke(start.Game, null);
                Assert.Null(core.RunSituation.StartLocation);
                // The saved settings object is put back on both the game and the
                // ApplicationSettings singleton, so later tests use it.
                start.Game.Settings = ApplicationSettings.Instance = settings;
            });
        }

        // The menu's aircraft button opens the aircraft page; the aircraft tapped there is the situation's, and the
        // menu names it when it shows again. A tier button lists its group again: the aircraft tapped stays the
        // list's selection, though its row moves down when the Pro aircraft of its group are listed.
        [Fact]
        public void TheAircraftTappedOnTheAircraftPageIsTheOneTheMenuNames()
        {
            start.AsUIThread(() =>
            {
                var catalogue = AircraftManager.AircraftDataModels;
                var situation = InfiniteRunwayCore.Instance.RunSituation;
                // A fresh Situation and reset conditions mean no aircraft chosen by an earlier
                // test is carried in.
                InfiniteRunwayCore.Instance.RunSituation = new Situation();
                InfiniteRunwayCore.Instance.ResetWeatherAndTimeConditions();
                var beaver = new AircraftDataModel { Name = "Beaver", GroupName = "Experimental" };
                // All three models share one group, and Jet is pro-only, so the first listing
                // hides it.
                AircraftManager.AircraftDataModels = new List<AircraftDataModel>
                {
                    new AircraftDataModel { Name = "Jet", GroupName = "Experimental", IsProOnly = true },
                    new AircraftDataModel { Name = "Cub", GroupName = "Experimental" },
                    beaver
                };
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = Assert.IsType<MenuPageBase>(container.CurrentPage);

                PageNavigationTests.Tap(menu.UIManager.FindControl("aircraftButton"));
                var page = Assert.IsType<AircraftPage>(container.CurrentPage);
                var list = (GroupedListBox)page.UIManager.FindControl("aircraftsListbox");
                // One frame and one list update run before the tap, so the tap is matched against
                // rows the list has placed.
                start.Game.RunOneFrame();
                list.Update(0);
                // Top plus 1.5 row heights is the middle of the second row. With 40-pixel rows
                // that is Top + 60, inside the band 40 to 80.
                PageNavigationTests.Tap(list, new Vector2(list.Bounds.Center.X, list.Bounds.Top + list.ListItemHeight * 3 / 2));
                Assert.Same(beaver, InfiniteRunwayCore.Instance.CurrentSituation.AircraftModel);
                Assert.Equal("Beaver", list.SelectedItem);

                PageNavigationTests.Tap(page.UIManager.FindControl("showProAircraftButton"));
                // Once pro aircraft are shown, all three models are listed. The selection is
                // checked by name and stays on Beaver.
                Assert.Equal(3, ((List<GroupedListBox.ListItem>)list.ItemsSource).Count);
                Assert.Equal("Beaver", list.SelectedItem);

                PageNavigationTests.Tap(page.UIManager.FindControl("backButton"));
                Assert.Same(menu, container.CurrentPage);
                Assert.Equal("Aircraft: Beaver", ((Button)menu.UIManager.FindControl("aircraftButton")).Text);
                container.GoBack();
                AircraftManager.AircraftDataModels = catalogue;
                InfiniteRunwayCore.Instance.RunSituation = situation;
            });
        }

        // A new user's flight menu names the session the stand-in's live server holds; the server button lists it with
        // its region and users, the row tapped is the chosen and preferred session, and a flight joins its server.
        [Fact]
        public void TheSessionTappedOnTheServerPageIsTheOneTheMenuNamesAndTheFlightJoins()
        {
            start.AsUIThread(() =>
            {
                // Port 0 is passed. The port the server actually uses is read back from Port when
                // the live server address is built.
                var live = new InfiniteRunway.Server.LiveServer(0);
                live.Start();
                start.Server.Live = live;
                // With no current session, the menu has to take one from what the server page
                // offers.
                RenleLixCloudService.CurrentSession = null;
                var situation = InfiniteRunwayCore.Instance.RunSituation;
                InfiniteRunwayCore.Instance.RunSituation = new Situation();
                InfiniteRunwayCore.Instance.ResetWeatherAndTimeConditions();
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = Assert.IsType<MenuPageBase>(container.CurrentPage);
                var serverButton = (Button)menu.UIManager.FindControl("serverButton");
                PageNavigationTests.Tap(serverButton);
                var page = Assert.IsType<MultiplayerServerPage>(container.CurrentPage);
                var list = (GroupedListBox)page.UIManager.FindControl("sessionsListbox");
                // WaitFor keeps running game frames until the list has a source and a session is
                // chosen.
                LogbookTests.WaitFor(() => list.ItemsSource != null && RenleLixCloudService.CurrentSession != null, () => start.Game.RunOneFrame());
                // A row reads name, region and users over capacity, separated by three spaces.
                Assert.Equal("Live   local   0/100", Assert.Single((List<GroupedListBox.ListItem>)list.ItemsSource).Item);
                // The menu has taken the first session offered; the one tapped is the chosen one.
                Assert.Equal(live.SessionId.ToString(), RenleLixCloudService.CurrentSession.Id);
                // The session is cleared so that only the tap can set it again.
                RenleLixCloudService.CurrentSession = null;
                list.Update(0);
                // Half a row height down from Top is the middle of the first row.
                PageNavigationTests.Tap(list, new Vector2(list.Bounds.Center.X, list.Bounds.Top + list.ListItemHeight / 2));
                Assert.Equal(live.SessionId.ToString(), RenleLixCloudService.CurrentSession.Id);
                Assert.Equal(live.SessionId, ApplicationSettings.Instance.PreferredSession);
                PageNavigationTests.Tap(page.UIManager.FindControl("backButton"));
                Assert.Equal("Server: Live", serverButton.Text);

                // The live server's address is the chosen session's, not the setting's host.
                string liveServer = ApplicationSettings.Instance.LiveServer;
                // Only the port matches the live server. The host cannot resolve, so reaching the
                // server proves the address comes from the session.
                ApplicationSettings.Instance.LiveServer = "udp://live.invalid:" + live.Port;
                Session.Start();
                // Joining is complete once the server counts one user and the replay has a
                // manifest.
                LogbookTests.WaitFor(() => live.UserCount == 1 && LiveReplaySystem.Manifest != null);
                Assert.Equal(1, live.UserCount);
                // The recording's path is taken while the manifest is still available, because the
                // files are deleted after teardown.
                var trk = Path.Combine(LiveReplaySystem.ReplayStorageDirectory, LiveReplaySystem.Manifest.FlightID + ".trk");
                // Teardown order: stop recording, disconnect the world, leave live mode, stop the
                // server, clear the session, then restore the setting.
                LiveReplaySystem.StopRecording(0, 0);
                ATCManager.Instance.World.Disconnect(ConnectionClosedReason.UserDisconnected);
                CloudService.LiveMode = false;
                live.Stop();
                start.Server.Live = null;
                RenleLixCloudService.CurrentSession = null;
                ApplicationSettings.Instance.LiveServer = liveServer;
                container.GoBack();
                InfiniteRunwayCore.Instance.RunSituation = situation;
                // Waits 600 ms before deleting the recording's .trk file and the matching .json
                // file.
                Thread.Sleep(600);
                File.Delete(trk);
                File.Delete(trk.Replace("trk", "json"));
            });
        }

        // With the cloud not answering, the menu names no session and the server page stays empty under the error
        // alert; its Back still returns to the menu.
        [Fact]
        public void WithoutTheCloudTheServerPageShowsTheErrorAndBackReturnsToTheMenu()
        {
            start.AsUIThread(() =>
            {
                string cloud = ApplicationSettings.Instance.CloudServer;
                // Nothing listens on loopback port 1, so the cloud request is refused. The page's
                // message is checked to contain "refused".
                ApplicationSettings.Instance.CloudServer = "http://127.0.0.1:1/";
                RenleLixCloudService.CurrentSession = null;
                var situation = InfiniteRunwayCore.Instance.RunSituation;
                InfiniteRunwayCore.Instance.RunSituation = new Situation();
                InfiniteRunwayCore.Instance.ResetWeatherAndTimeConditions();
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = container.CurrentPage;
                PageNavigationTests.Tap(menu.UIManager.FindControl("serverButton"));
                var page = Assert.IsType<MultiplayerServerPage>(container.CurrentPage);
                // Frames run until the page has added its message control.
                LogbookTests.WaitFor(() => page.UIManager.FindControl("message") != null, () => start.Game.RunOneFrame());
                Assert.Contains("refused", ((TextBlock)page.UIManager.FindControl("message")).Text);
                // After the alert's main action is tapped, the session list still has no source.
                PageNavigationTests.Tap(page.UIManager.FindControl("mainActionButton"));
                Assert.Null(((GroupedListBox)page.UIManager.FindControl("sessionsListbox")).ItemsSource);

                PageNavigationTests.Tap(page.UIManager.FindControl("backButton"));
                Assert.Same(menu, container.CurrentPage);
                // With no session chosen, the label ends right after its prefix.
                Assert.Equal("Server: ", ((Button)menu.UIManager.FindControl("serverButton")).Text);
                container.GoBack();
                InfiniteRunwayCore.Instance.RunSituation = situation;
                // Restores the cloud address saved at the start.
                ApplicationSettings.Instance.CloudServer = cloud;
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
                // The multiplayer button opens a different menu type from solo.
                var menu = Assert.IsType<MultiplayerMenuPage>(container.CurrentPage);

                // Both labels are fixed text in multiplayer, whatever the situation holds.
                Assert.Equal("Aircraft: AS PER SERVER", ((Button)menu.UIManager.FindControl("aircraftButton")).Text);
                Assert.Equal("Location: AS PER SERVER", ((Button)menu.UIManager.FindControl("locationButton")).Text);
                container.GoBack();
            });
        }
    }
}
