/*
 * Adds a logbook entry to the shared settings and opens the sharing page on the UI thread through
 * the GameStart fixture. It checks the grid's first row, taps OK, then waits until the fixture's
 * server has received the upload. Afterwards the entries and received flights are cleared, so
 * later tests in the "Game" collection start empty.
 */
using System;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class SharingPageTests
    {
        readonly GameStart start;

        /// <summary>
        /// xUnit supplies the GameStart shared by the "Game" collection, so its settings, window
        /// container and server persist across these tests.
        /// </summary>
        public SharingPageTests(GameStart start)
        {
            this.start = start;
        }

        // The sharing page shows the logbook's last flight; OK sends the logbook to the online logbook and goes
        // back.
        [Fact]
        public void SharingPageShowsTheLastFlightAndOkUploadsTheLogbook()
        {
            var entries = ApplicationSettings.Instance.Statistics.LogbookEntries;
            entries.Add(new Alvatec.InfiniteRunway.Cloud.LogbookEntry { Date = new DateTime(2026, 3, 1), OriginAirport = "KSFO", DestinationAirport = "KLAX", TotalTime = 1.5 });
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                // The page under the new one is remembered so that the test can check that OK
                // navigates back to it.
                var below = container.CurrentPage;
                var page = new SharingPage();
                container.Navigate(page);

                // The row's fields are strings, so the tuple compares the date, airports and total
                // time as they are shown.
                var row = Assert.IsType<LogbookEntryDataModel>(((DataGrid)page.UIManager.FindControl("entriesDataGrid")).GetItemAt(0));
                Assert.Equal(("2026/03/01", "KSFO", "KLAX", "1.5"), (row.Date, row.From, row.To, row.TotalTime));

                PageNavigationTests.Tap(page.UIManager.FindControl("okButton"));
                Assert.Same(below, container.CurrentPage);
                // The upload finishes after the tap returns, so the server's flight count is
                // polled.
                LogbookTests.WaitFor(() => start.Server.LogbookFlights.Count > 0);
                Assert.Single(start.Server.LogbookFlights);
            });
            entries.Clear();
            start.Server.LogbookFlights.Clear();
        }
    }
}
