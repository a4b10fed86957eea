using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.ATC.Utils;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class LogbookTests
    {
        readonly GameStart start;

        public LogbookTests(GameStart start)
        {
            this.start = start;
        }

        internal static void WaitFor(Func<bool> done, Action step = null)
        {
            for (var watch = System.Diagnostics.Stopwatch.StartNew(); watch.ElapsedMilliseconds < 30000 && !done();)
            {
                Thread.Sleep(25);
                step?.Invoke();
            }
        }

        // The logbook button opens the logbook page and waits for its page of flights.
        LogbookPage OpenLogbook(out DataGrid grid, out TextBlock pageIndex)
        {
            var container = WindowContainer.Instance;
            PageNavigationTests.Tap(Assert.IsType<IntroPage>(container.CurrentPage).UIManager.FindControl("logbookButton"));
            var logbook = Assert.IsType<LogbookPage>(container.CurrentPage);
            grid = (DataGrid)typeof(LogbookPage).GetField("liveFlightsDataGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logbook);
            var counter = pageIndex = (TextBlock)typeof(LogbookPage).GetField("pageIndexTextBlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logbook);
            WaitFor(() => !string.IsNullOrEmpty(counter.Text));
            return logbook;
        }

        // A signed-in pilot flies from the main menu (Solo, Heathrow found on the world map, Fly in the catalogue's
        // Trainer) and leaves the flight with the back key: the stand-in live server records the session's flight, and
        // Logbook lists it with its aircraft, date, airports and hours; the row opens its details. A rating sent for the flight shows when the logbook opens again; another pilot's
        // logbook does not list the flight.
        [Fact]
        public async Task AFlightFlownAndEndedIsInItsPilotsLogbookWithItsRating()
        {
            var live = new InfiniteRunway.Server.LiveServer(0) { Logbook = start.Server };
            live.Start();
            string liveServer = ApplicationSettings.Instance.LiveServer;
            ApplicationSettings.Instance.LiveServer = "udp://127.0.0.1:" + live.Port;
            start.Game.CloudService.LogOut();
            await start.Game.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, "logbook-pilot");
            var pilot = start.Game.AuthManager.Status.User;

            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                WaitFor(() => AircraftManager.AircraftDataModels.Count > 0, () => start.Game.RunOneFrame());
                var situation = core.RunSituation;
                core.RunSituation = new Situation();
                core.ResetWeatherAndTimeConditions();
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = container.CurrentPage;
                PageNavigationTests.Tap(menu.UIManager.FindControl("locationButton"));
                var worldMap = Assert.IsType<WorldMapPage>(container.CurrentPage);
                ((TextBlock)worldMap.UIManager.FindControl("searchTextBlock")).Text = "heathrow";
                var results = (ListBox)worldMap.UIManager.FindControl("airportsListBox");
                WaitFor(() => worldMap.UIManager.FindControl("airportListPanel").Visibility, () => start.Game.RunOneFrame());
                PageNavigationTests.Tap(results, new Vector2(results.Bounds.Center.X, results.Bounds.Top + results.ItemHeight / 2));
                PageNavigationTests.Tap(worldMap.UIManager.FindControl("BackButton"));
                // The world keeps the protocol version of an earlier session: this session is on once it is welcomed.
                bool welcomed = false;
                ATCManager.Instance.World.WelcomePacketReceived += (sender, e) => welcomed = true;
                PageNavigationTests.Tap(menu.UIManager.FindControl("okButton"));
                ReplayMenuTests.Unsaved(start, menu);
                var game = Assert.IsType<GamePage>(container.CurrentPage);
                WaitFor(() => welcomed, () => start.Game.RunOneFrame());

                // The back key asks whether to leave the flight; its OK ends it.
                game.OnBackKeyPressed();
                WaitFor(() => (game.UIManager.Children.Last() as ContainerControl)?.FindControl("mainActionButton") != null, () => start.Game.RunOneFrame());
                var alert = (ContainerControl)game.UIManager.Children.Last();
                PageNavigationTests.Tap(new[] { "mainActionButton", "actionButton" }.Select(alert.FindControl).First(button => button.IsVisible));
                WaitFor(() => container.CurrentPage == menu, () => start.Game.RunOneFrame());
                Assert.Same(menu, container.CurrentPage);
                container.GoBack();
                core.RunSituation = situation;
            });
            WaitFor(() => start.Server.LogbookFlights.Any(f => f.userId == pilot.Id));
            var trk = Path.Combine(LiveReplaySystem.ReplayStorageDirectory, LiveReplaySystem.Manifest.FlightID + ".trk");
            File.Delete(trk);
            File.Delete(Path.ChangeExtension(trk, ".json"));

            start.AsUIThread(() =>
            {
                var logbook = OpenLogbook(out var grid, out var pageIndex);
                Assert.Equal("1/1", pageIndex.Text);
                var row = Assert.IsType<LogbookEntryDataModel>(grid.GetItemAt(0));
                Assert.Equal(("Trainer", DateTime.UtcNow.ToString("yyyy/MM/dd"), "EGLL", "EGLL", "0.0"), (row.Airplane, row.Date, row.From, row.To, row.TotalTime));
                start.Game.RunOneFrame();
                grid.SelectedIndex = 0;
                Assert.Single(logbook.UIManager.Children[0].Children, c => c is FlightDetailsControl && c.Visible);
                WindowContainer.Instance.GoBack();
            });

            var flight = start.Server.LogbookFlights.Single(f => f.userId == pilot.Id);
            Assert.True(await ApiCall.SubmitForRating(new FlightRatingResults { UserID = pilot.Id, FlightID = flight.id, Rating = 40, ViolationCount = 1, LandingCount = 1, NightTime = TimeSpan.FromHours(0.5) }));
            start.AsUIThread(() =>
            {
                OpenLogbook(out var grid, out _);
                var row = Assert.IsType<LogbookEntryDataModel>(grid.GetItemAt(0));
                Assert.Equal(("0.5", 1), (row.NightTime, row.ViolationsCount));
                WindowContainer.Instance.GoBack();
            });

            start.Game.CloudService.LogOut();
            await start.Game.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, "another-pilot");
            start.AsUIThread(() =>
            {
                OpenLogbook(out var grid, out var pageIndex);
                Assert.Equal("1/0", pageIndex.Text);
                Assert.Empty((IList)grid.ItemsSource);
                WindowContainer.Instance.GoBack();
            });

            start.Game.CloudService.LogOut();
            live.Stop();
            ApplicationSettings.Instance.LiveServer = liveServer;
            start.Server.LogbookFlights.Clear();
        }

        // Settings -> View stats shows the signed-in pilot's grade as the cloud works it out from the pilot's flights (read
        // at sign-in): the grade's row, then each of its rules with the pilot's value, the value required and whether it
        // passes. Close (or the back key) hides the dialog and ends the page's modal state; View stats opens it again.
        [Fact]
        public async Task ViewStatsShowsTheGradeWorkedOutFromThePilotsFlights()
        {
            start.Game.CloudService.LogOut();
            await start.Game.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, "graded-pilot");
            var entries = ApplicationSettings.Instance.Statistics.LogbookEntries;
            for (int day = 1; day <= 2; day++)
                entries.Add(new LogbookEntry { Date = new DateTime(2026, 3, day), TotalTime = 0.01, UserID = start.Game.AuthManager.Status.User.Id.ToString() });
            LogbookService.UploadEntries();
            WaitFor(() => start.Server.LogbookFlights.Count == 2);
            await start.Game.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, "graded-pilot");

            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(Assert.IsType<IntroPage>(container.CurrentPage).UIManager.FindControl("settingsButton"));
                var settings = Assert.IsType<SettingsPage>(container.CurrentPage);
                start.Game.RunOneFrame();
                var account = typeof(SettingsPage).GetField("userAccountControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(settings);
                var stats = (Button)typeof(UserAccountControl).GetField("statsButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(account);
                PageNavigationTests.Tap(stats);
                var dialog = Assert.Single(settings.UIManager.Children.OfType<GradeControl>(), c => c.IsVisible);
                var grid = (DataGrid)typeof(GradeControl).GetField("reportsGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                Assert.Equal(new[] { ("Grade 1", null, null, "Fail"), ("Flights", "2", ">= 1", "OK"), ("Flight time", "0:01", ">= 0:03", "Fail") },
                    ((IList)grid.ItemsSource).Cast<GradeControl.Entry>().Select(e => (e.Type, e.Value, e.RequiredValue, e.Level)));
                // The rows draw through the grid's cell renderers.
                start.Game.RunOneFrame();

                var close = (Button)typeof(GradeControl).GetField("closeButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                PageNavigationTests.Tap(close);
                Assert.False(dialog.IsVisible);
                Assert.Null(UIManager.ModalControl);
                PageNavigationTests.Tap(stats);
                Assert.True(dialog.IsVisible);
                // The back key closes the dialog as Close does, and leaves the page only then.
                settings.OnBackKeyPressed();
                Assert.False(dialog.IsVisible);
                Assert.Null(UIManager.ModalControl);
                Assert.Same(settings, container.CurrentPage);
                settings.OnBackKeyPressed();
            });
            entries.Clear();
            start.Game.CloudService.LogOut();
            start.Server.LogbookFlights.Clear();
        }

        // The pilot's logbook sent to the cloud carries the pilot; with more flights than a page holds, the
        // logbook opens on the latest ones, Next shows the rest and Previous goes back.
        [Fact]
        public async Task NextShowsTheFlightsPastTheFirstPage()
        {
            start.Game.CloudService.LogOut();
            await start.Game.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, "paging-pilot");
            var entries = ApplicationSettings.Instance.Statistics.LogbookEntries;
            for (int day = 1; day <= 12; day++)
                entries.Add(new LogbookEntry { Date = new DateTime(2026, 3, day), TotalTime = day, UserID = start.Game.AuthManager.Status.User.Id.ToString() });
            LogbookService.UploadEntries();
            WaitFor(() => start.Server.LogbookFlights.Count == 12);

            start.AsUIThread(() =>
            {
                var logbook = OpenLogbook(out var grid, out var pageIndex);
                Assert.Equal(("1/2", "2026/03/12"), (pageIndex.Text, ((LogbookEntryDataModel)grid.GetItemAt(0)).Date));
                var next = (Button)typeof(LogbookPage).GetField("nextPageButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logbook);
                var previous = (Button)typeof(LogbookPage).GetField("previousPageButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logbook);
                Assert.False(previous.Enabled);

                // The page's buttons are set after its counter, on the thread that fetched the page.
                WaitFor(() => next.Enabled);
                PageNavigationTests.Tap(next);
                WaitFor(() => pageIndex.Text == "2/2");
                Assert.Equal(new[] { "2026/03/02", "2026/03/01" }, ((IList)grid.ItemsSource).Cast<LogbookEntryDataModel>().Select(r => r.Date));
                WaitFor(() => previous.Enabled);
                Assert.False(next.Enabled);
                PageNavigationTests.Tap(previous);
                WaitFor(() => pageIndex.Text == "1/2");
                Assert.Equal(10, ((IList)grid.ItemsSource).Count);
                WindowContainer.Instance.GoBack();
            });
            entries.Clear();
            start.Game.CloudService.LogOut();
            start.Server.LogbookFlights.Clear();
        }
    }
}
