using System;
using System.Threading;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class ATCPagesTests
    {
        readonly GameStart start;

        public ATCPagesTests(GameStart start)
        {
            this.start = start;
        }

        // The rating page asks the cloud server for the summary of the controller's last session and
        // shows it; the page's close button goes back.
        [Fact]
        public void TheRatingPageShowsTheSummaryOfTheLastSessionTheServerAnswers()
        {
            var session = Guid.NewGuid();
            start.Server.AtcSessionSummaries[session] = new { frequenciesCount = 3, totalTime = 5400f, operations = 12, reports = 1, totalOperations = 40 };
            // The ??= assignment keeps any user that an earlier test has already signed in.
            RenleLixCloudService.CurrentUserInfo ??= new Alvatec.InfiniteRunway.Cloud.CurrentUserInfo();
            // The session ID the page asks about comes from the tower entity in the new
            // ATCManager's world.
            new ATCManager().World.Entity = new TowerEntity { ID = Guid.NewGuid(), ATCSessionID = session };
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                var page = new ATCPageRating();
                container.Navigate(page);
                var operations = (TextBlock)page.UIManager.FindControl("operationsTextBlock");
                // Polls for up to 200 × 50 ms, about 10 s, until the server's answer fills the
                // operations count.
                for (int i = 0; i < 200 && operations.Text != "12"; i++)
                    Thread.Sleep(50);
                Assert.Equal(("3", "12", "1", "40"), (((TextBlock)page.UIManager.FindControl("frequencyCountTextBlock")).Text, operations.Text,
                    ((TextBlock)page.UIManager.FindControl("reportsTextBlock")).Text, ((TextBlock)page.UIManager.FindControl("totalOperationsTextBlock")).Text));
                PageNavigationTests.Tap(page.UIManager.FindControl("okButton"));
                Assert.NotSame(page, container.CurrentPage);
            });
        }

        // The message list sends five messages at once and drops the sixth, which counts as well; three seconds on it sends again.
        [Fact]
        public void TheMessageListSendsAgainOnceItsSendRateHasDrained()
        {
            start.AsUIThread(() =>
            {
                var list = new MessageEntriesListBox { World = new RenleLix.Cloud.Multiplayer.Shared.NetworkedATCWorld() };
                var sent = 0;
                list.MessageSent += (sender, e) => sent++;
                // Six calls with nothing in between: the sixth is dropped, so sent stays at 5.
                for (int i = 0; i < 6; i++)
                    list.SendMessage(new RogerRequest());
                Assert.Equal(5, sent);
                // Nothing is called on the list during the sleep, so only the elapsed time lets
                // the seventh message through.
                Thread.Sleep(3000);
                list.SendMessage(new RogerRequest());
                Assert.Equal(6, sent);
                list.Dispose();
            });
        }
    }
}
