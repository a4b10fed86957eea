using System.Threading.Tasks;
using Alvatec.InfiniteRunway;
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
    }
}
