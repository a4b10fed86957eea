using System;
using System.Reflection;
using System.Threading;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class LoginIntroTests
    {
        readonly GameStart start;

        public LoginIntroTests(GameStart start)
        {
            this.start = start;
        }

        // A page's GoToPage(LoginIntroPage) opens the sign-in intro; once its account lookup is over (the
        // steps wait for it), the page offers the subscription, and Back returns to the intro page.
        void OnLoginIntroPage(Action<LoginIntroPage> awaitLookup)
        {
            var container = WindowContainer.Instance;
            var intro = Assert.IsType<IntroPage>(container.CurrentPage);
            typeof(PageBase).GetMethod("GoToPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(intro, new object[] { ApplicationPage.LoginIntroPage });
            var page = Assert.IsType<LoginIntroPage>(container.CurrentPage);

            var waitGrid = page.UIManager.FindControl("waitGrid");
            var otherAccountButton = (Button)page.UIManager.FindControl("alreadyHaveASubButton");
            awaitLookup(page);

            Assert.False(waitGrid.Visibility);
            Assert.Equal("I already have an account", otherAccountButton.Text);

            PageNavigationTests.Tap(page.UIManager.FindControl("backButton"));
            Assert.Same(intro, container.CurrentPage);
        }

        // The store stand-in has no purchase, so the cloud finds no account and the page offers the subscription.
        // Back with nobody signed in returns to the intro page.
        [Fact]
        public void TheLoginIntroFindsNoAccountForAnUnpaidDeviceAndOffersTheSubscription()
        {
            start.AsUIThread(() => OnLoginIntroPage(page =>
            {
                var otherAccountButton = (Button)page.UIManager.FindControl("alreadyHaveASubButton");
                for (int i = 0; i < 200 && string.IsNullOrEmpty(otherAccountButton.Text); i++)
                {
                    Thread.Sleep(50);
                }
            }));
        }

        // With the cloud not answering, the account lookup fails: the page says so in an alert and
        // shows its buttons again, offering the subscription; Back returns to the intro page.
        [Fact]
        public void WithoutTheCloudTheLoginIntroShowsTheErrorAndItsButtonsAgain()
        {
            start.AsUIThread(() =>
            {
                string cloud = ApplicationSettings.Instance.CloudServer;
                ApplicationSettings.Instance.CloudServer = "http://127.0.0.1:1/";
                try
                {
                    OnLoginIntroPage(page =>
                    {
                        LogbookTests.WaitFor(() => page.UIManager.FindControl("mainActionButton") != null, () => start.Game.RunOneFrame());
                        PageNavigationTests.Tap(page.UIManager.FindControl("mainActionButton"));
                    });
                }
                finally
                {
                    ApplicationSettings.Instance.CloudServer = cloud;
                }
            });
        }
    }
}
