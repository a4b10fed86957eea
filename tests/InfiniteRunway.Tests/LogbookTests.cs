using System;
using System.Reflection;
using System.Threading;
using Alvatec.InfiniteRunway;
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

        // The logbook button opens the logbook, which lists the online logbook's flights as the cloud
        // server answers them; a controller's report counts apart from the rule violations, and
        // picking a flight opens its details over the page, the report dated in its row.
        [Fact]
        public void LogbookButtonListsTheServersFlightsAndARowOpensItsDetails()
        {
            start.Server.LogbookFlights.Add(new
            {
                id = Guid.NewGuid(), created = new DateTime(2026, 3, 1, 10, 0, 0), callsign = "N123AB", originAirport = "KSFO", destinationAirport = "KLAX",
                totalTime = 1.25f, violationCount = 1,
                violations = new[] { new { level = 1, type = 0, created = new DateTime(2026, 3, 1, 10, 30, 0), creatorUsername = "tower", description = "late" } }
            });
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                var intro = Assert.IsType<IntroPage>(container.CurrentPage);
                PageNavigationTests.Tap(intro.UIManager.FindControl("logbookButton"));
                var logbook = Assert.IsType<LogbookPage>(container.CurrentPage);

                var grid = (DataGrid)typeof(LogbookPage).GetField("liveFlightsDataGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logbook);
                var pageIndex = (TextBlock)typeof(LogbookPage).GetField("pageIndexTextBlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logbook);
                for (int i = 0; i < 200 && pageIndex.Text != "1/1"; i++)
                    Thread.Sleep(50);
                var row = Assert.IsType<LogbookEntryDataModel>(grid.GetItemAt(0));
                Assert.Equal(("N123AB", "KSFO", "KLAX", "1.3", 1, 1), (row.Airplane, row.From, row.To, row.TotalTime, row.ViolationsCount, row.ATCReportsCount));

                start.Game.RunOneFrame();
                grid.SelectedIndex = 0;
                var details = Assert.Single(logbook.UIManager.Children[0].Children, c => c is FlightDetailsControl && c.Visible);
                var events = (DataGrid)typeof(FlightDetailsControl).GetField("eventDataGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(details);
                Assert.Equal("2026/03/01 10:30 UTC", events.Columns[1].GetText(events.GetItemAt(0)));
                start.Game.RunOneFrame();
                container.GoBack();
                start.Server.LogbookFlights.Clear();
            });
        }
    }
}
