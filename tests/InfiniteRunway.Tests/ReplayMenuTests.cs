using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class ReplayMenuTests
    {
        readonly GameStart start;

        public ReplayMenuTests(GameStart start)
        {
            this.start = start;
        }

        // Without a network a menu first asks (on the next frame) whether to go on unsaved; its OK goes on.
        internal static void Unsaved(GameStart start, PageBase menu)
        {
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                start.Game.RunOneFrame();
                PageNavigationTests.Tap(menu.UIManager.FindControl("mainActionButton"));
            }
        }

        // Solo -> Fly from 47.5 N 8.5 E; once the ground under it is there, the aircraft placed 1000 m up flying east
        // at 40 m/s, the Trainer's cruise (which pauses the flight, as a reset does) flies on to that longitude.
        GamePage FlyEast(double longitude, bool live = false)
        {
            var core = InfiniteRunwayCore.Instance;
            core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5) };
            var container = WindowContainer.Instance;
            PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
            var menu = container.CurrentPage;
            bool welcomed = false;
            ATCManager.Instance.World.WelcomePacketReceived += (sender, e) => welcomed = true;
            PageNavigationTests.Tap(menu.UIManager.FindControl("okButton"));
            Unsaved(start, menu);
            var game = Assert.IsType<GamePage>(container.CurrentPage);
            var watch = Stopwatch.StartNew();
            while (!core.Aircraft.EnablePhysics && watch.ElapsedMilliseconds < 20000)
                start.Game.RunOneFrame();
            // A live session's flight is recorded from when the live server has welcomed it.
            if (live)
                LogbookTests.WaitFor(() => welcomed, () => start.Game.RunOneFrame());
            core.Aircraft.SetAircraftPosition(new Coordinate(8.5, 47.5), 1000, 90, 40, 0);
            core.IsPaused = false;
            watch.Restart();
            while (core.Aircraft.State.Location.Longitude < longitude && watch.ElapsedMilliseconds < 20000)
                start.Game.RunOneFrame();
            return game;
        }

        // The back key on the game page and the OK of its question.
        void Leave(GamePage game)
        {
            game.OnBackKeyPressed();
            start.Game.RunOneFrame();
            PageNavigationTests.Tap(game.UIManager.FindControl("mainActionButton"));
            start.Game.RunOneFrame();
        }

        // Whatever step failed, the flight is left and the game goes back to the main menu, for the tests after.
        void BackToMenu()
        {
            var container = WindowContainer.Instance;
            if (container.CurrentPage is GamePage game)
                Leave(game);
            if (!(container.CurrentPage is IntroPage))
                container.GoBack(typeof(IntroPage));
        }

        // A row's action menu, opened by tapping the row, and a tap on its item of that caption.
        static void Act(ReplayMenuPage page, DataGrid grid, ReplayFileEntry entry, string caption)
        {
            grid.SelectedIndex = ((List<ReplayFileEntry>)grid.ItemsSource).FindIndex(e => e.Id == entry.Id);
            PageNavigationTests.Tap(grid.ListBox);
            var menu = page.UIManager.Children.OfType<ContextMenuEx>().Single(m => m.IsVisible);
            PageNavigationTests.Tap(((ContainerControl)menu.Children[0]).Children[0].Children.Single(i => i.DataContext.ToString() == caption));
            Assert.False(menu.IsVisible);
        }

        // A flight flown from the menu and ended with the back key is recorded: Replays lists it complete with its
        // length; its open item plays it on the game page under the replay page, whose time runs while the aircraft
        // goes east where it flew east, to where it was when the recording ends; the back key leaves the replay. A
        // comment typed in the row's edit item stays with the recording when the list is opened again, and Delete
        // removes it.
        [Fact]
        public void AnEndedFlightIsListedPlaysBackKeepsItsCommentAndIsDeleted()
        {
            var live = new InfiniteRunway.Server.LiveServer(0);
            live.Start();
            string liveServer = ApplicationSettings.Instance.LiveServer;
            ApplicationSettings.Instance.LiveServer = "udp://127.0.0.1:" + live.Port;
            try
            {
                start.AsUIThread(() =>
                {
                    var core = InfiniteRunwayCore.Instance;
                    var container = WindowContainer.Instance;
                    var game = FlyEast(8.504, true);
                    double flown = core.Aircraft.State.Location.Longitude;
                    string id = LiveReplaySystem.Manifest.FlightID;
                    Leave(game);
                    Assert.IsType<MenuPageBase>(container.CurrentPage);
                    container.GoBack();
                    // The recording's writer closes its file within half a second of the stop.
                    Thread.Sleep(600);

                    PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("replaysButton"));
                    var page = Assert.IsType<ReplayMenuPage>(container.CurrentPage);
                    start.Game.RunOneFrame();
                    var grid = (DataGrid)page.UIManager.FindControl("replayFilesDataGrid");
                    var entry = Assert.Single((List<ReplayFileEntry>)grid.ItemsSource, e => e.Id == id);
                    Assert.False(entry.Incomplete);
                    Assert.True(TimeSpan.Parse(entry.TotalTime).TotalSeconds > 2.5);

                    Act(page, grid, entry, "OPEN");
                    Unsaved(start, page);
                    game = Assert.IsType<GamePage>(container.CurrentPage);
                    var replay = Assert.Single(game.UIManager.Children.OfType<LiveReplayPage>());
                    var times = new List<string>();
                    var longitudes = new List<double>();
                    var watch = Stopwatch.StartNew();
                    while (!(LiveReplaySystem.Paused && LiveReplaySystem.CurrentTime == LiveReplaySystem.EndTime) && watch.ElapsedMilliseconds < 60000)
                    {
                        start.Game.RunOneFrame();
                        times.Add(((TextBlock)replay.FindControl("currentTimeTextBlock")).Text);
                        longitudes.Add(core.Aircraft.State.Location.Longitude);
                    }
                    start.Game.RunOneFrame();
                    Assert.Equal(LiveReplaySystem.CurrentTime.ToLongTimeString(), ((TextBlock)replay.FindControl("currentTimeTextBlock")).Text);
                    Assert.True(times.Distinct().Count() >= 2);
                    var east = longitudes.Where(l => l > 8.5001).ToList();
                    Assert.True(east.Distinct().Count() >= 2);
                    Assert.Equal(east.OrderBy(l => l), east);
                    Assert.InRange(core.Aircraft.State.Location.Longitude, flown - 0.001, flown + 0.001);
                    Assert.Null(core.Exception);
                    Leave(game);
                    Assert.Same(page, container.CurrentPage);

                    // The comment is typed on the keyboard into the alert the edit item opens; its OK keeps it.
                    Act(page, grid, entry, "EDIT_BUTTON_COMMENT");
                    var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    foreach (var key in new[] { Keys.G, Keys.O, Keys.O, Keys.D, Keys.Space, Keys.L, Keys.A, Keys.N, Keys.D, Keys.I, Keys.N, Keys.G })
                    {
                        keys.Add(key);
                        start.Game.RunOneFrame();
                        keys.Remove(key);
                        start.Game.RunOneFrame();
                    }
                    PageNavigationTests.Tap(page.UIManager.FindControl("mainActionButton"));
                    start.Game.RunOneFrame();
                    container.GoBack();
                    PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("replaysButton"));
                    start.Game.RunOneFrame();
                    Assert.Equal("good landing", Assert.Single((List<ReplayFileEntry>)grid.ItemsSource, e => e.Id == id).Comment);

                    grid.SelectedIndex = ((List<ReplayFileEntry>)grid.ItemsSource).FindIndex(e => e.Id == id);
                    PageNavigationTests.Tap(page.UIManager.FindControl("deleteButton"));
                    start.Game.RunOneFrame();
                    Assert.False(File.Exists(entry.FullName));
                    Assert.DoesNotContain(grid.Visible ? (List<ReplayFileEntry>)grid.ItemsSource : new List<ReplayFileEntry>(), e => e.Id == id);
                    container.GoBack();
                });
            }
            finally
            {
                start.AsUIThread(BackToMenu);
                live.Stop();
                ApplicationSettings.Instance.LiveServer = liveServer;
            }
        }

        // A recording imported is moved into the replay folder under a new name; the index the import writes for it
        // is there under that name too. The import's alert is closed with its OK.
        [Fact]
        public void AnImportedRecordingIsIndexedUnderTheNameItIsMovedTo()
        {
            var source = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, "flight.trk");
            var content = Guid.NewGuid().ToString();
            File.WriteAllText(source, content);
            Directory.CreateDirectory(LiveReplaySystem.ReplayStorageDirectory);
            start.AsUIThread(() =>
            {
                ReplayMenuPage.ImportFile(source, false);
                string moved = null;
                LogbookTests.WaitFor(() => (moved = Directory.GetFiles(LiveReplaySystem.ReplayStorageDirectory).FirstOrDefault(f => new FileInfo(f).Length == content.Length && File.ReadAllText(f) == content)) != null, () => start.Game.RunOneFrame());
                PageNavigationTests.Tap(WindowContainer.Instance.CurrentPage.UIManager.FindControl("actionButton"));
                Assert.True(File.Exists(Path.ChangeExtension(moved, ReplayFileEntry.MetaDataExtension)));
            });
        }

        // The HUD's replay button plays the flight so far back in its replay panel: the aircraft goes back to where
        // the flight began and on along its way; the panel's Exit takes the flight on from where it was.
        [Fact]
        public void TheHudsReplayButtonPlaysTheFlightBackAndExitFliesOnFromItsEnd()
        {
            try
            {
                start.AsUIThread(() =>
                {
                    var core = InfiniteRunwayCore.Instance;
                    var container = WindowContainer.Instance;
                    var game = FlyEast(8.503);
                    double flown = core.Aircraft.State.Location.Longitude;
                    var watch = Stopwatch.StartNew();

                    PageNavigationTests.Tap(game.UIManager.FindControl("replayButton"));
                    var playStop = Hud2.Instance.getControl("playStopButton");
                    Assert.True(playStop.IsVisible);
                    Assert.InRange(core.Aircraft.State.Location.Longitude, 8.5, 8.5001);
                    watch.Restart();
                    while (core.Aircraft.State.Location.Longitude < 8.5001 && watch.ElapsedMilliseconds < 20000)
                        start.Game.RunOneFrame();
                    Assert.InRange(core.Aircraft.State.Location.Longitude, 8.5001, flown);

                    PageNavigationTests.Tap(((ContainerControl)playStop.Parent).FindControl("menuButton"));
                    watch.Restart();
                    while (watch.ElapsedMilliseconds < 500)
                        start.Game.RunOneFrame();
                    Assert.False(playStop.IsVisible);
                    Assert.True(game.UIManager.FindControl("replayButton").IsVisible);
                    Assert.InRange(core.Aircraft.State.Location.Longitude, flown - 0.0002, flown + 0.001);
                    Assert.Null(core.Exception);
                    Leave(game);
                    container.GoBack();
                });
            }
            finally
            {
                start.AsUIThread(BackToMenu);
            }
        }
    }
}
