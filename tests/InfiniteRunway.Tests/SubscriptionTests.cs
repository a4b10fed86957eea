using System.Linq;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    // The stand-in signs in every user without a subscription: the token's subscription claim opens no regions.
    [Collection("Game")]
    public class SubscriptionTests
    {
        readonly GameStart start;

        public SubscriptionTests(GameStart start)
        {
            this.start = start;
        }

        [Fact]
        public async Task AnUnpaidUserDoesNotGetAllRegionsOrAirplanes()
        {
            var game = start.Game;

            game.AuthManager = new AuthManager();
            await game.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, "unpaid-pilot");

            Assert.True(game.AuthManager.Status.LoggedIn);
            Assert.False(game.AuthManager.Status.IsSubscriptionValid);
            Assert.False(game.CloudService.HasAllRegions);
            Assert.False(game.CloudService.HasAllAirplanes);
            Assert.False(game.CloudService.IsLocationAvailable(47.46, 8.55));
        }

        // The subscription page offers the store's monthly subscription at its price; buying it, the store answers
        // unpaid and the page says so and offers it again; Back returns to the page below.
        [Fact]
        public void TheSubscriptionPageOffersTheProductBuyingAnswersUnpaidAndBackReturns()
        {
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                var below = container.CurrentPage;
                var page = new LoginSubscriptionPage();
                container.Navigate(page);
                // A tap opens the page within a frame's Update, so it is drawn before its carousel's first Update.
                start.Game.RenderingContext.Begin();
                container.Render(start.Game.RenderingContext);
                start.Game.RenderingContext.End();
                var purchase = (Button)page.UIManager.FindControl("purchaseButton");
                Assert.Equal("Pricing $9.99", purchase.Text);

                PageNavigationTests.Tap(purchase);
                Dispatcher.ExecuteInvokes();
                Dispatcher.ExecuteInvokes();
                Assert.Equal("Not paid: this computer has no store to pay in.", ((TextBlock)page.UIManager.FindControl("message")).Text);
                Assert.True(purchase.Enabled);
                PageNavigationTests.Tap(page.UIManager.FindControl("actionButton"));

                PageNavigationTests.Tap(page.UIManager.FindControl("backButton"));
                Assert.Same(below, container.CurrentPage);
            });
        }

        // A button in its loading state (the account's forum button while its sign-in waits, the subscription's
        // purchase button while the store answers) shows its spinner.
        [Fact]
        public void AButtonInItsLoadingStateDrawsItsSpinner()
        {
            start.AsUIThread(() =>
            {
                var button = new Button { Bounds = new Rectangle(0, 0, 64, 64) };
                var plain = start.Drawn(button);

                button.SetLoadingState();

                Assert.NotEqual(plain, start.Drawn(button));
            });
        }

        // After a tap on the carousel's next arrow, the carousel goes on advancing by itself a full interval later.
        [Fact]
        public void TheSubscriptionCarouselAdvancesByItselfAgainAfterATapOnItsArrow()
        {
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                var below = container.CurrentPage;
                var page = new LoginSubscriptionPage();
                container.Navigate(page);
                var carousel = (CarouselControl)page.UIManager.FindControl("carouselControl");
                carousel.TimerDuration = 100;
                carousel.Update(0.016f);
                PageNavigationTests.Tap(carousel.Children.OfType<Button>().Last());
                Assert.Equal(1, carousel.SelectedIndex);

                System.Threading.Thread.Sleep(150);
                carousel.Update(0.016f);
                Assert.Equal(2, carousel.SelectedIndex);
                PageNavigationTests.Tap(page.UIManager.FindControl("backButton"));
                Assert.Same(below, container.CurrentPage);
            });
        }
    }
}
