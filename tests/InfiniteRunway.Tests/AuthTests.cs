using System;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    // Sign-in against the cloud stand-in in the started game: the refresh token is kept and the next start
    // signs in with it.
    [Collection("Game")]
    public class AuthTests
    {
        readonly GameStart start;

        public AuthTests(GameStart start)
        {
            this.start = start;
        }

        [Fact]
        public async Task ASecondStartSignsInWithTheStoredRefreshToken()
        {
            var game = start.Game;

            game.AuthManager = new AuthManager();
            await game.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, "forum-token");
            Guid firstUser = game.AuthManager.Status.User.Id;
            Assert.NotNull(Platform.SecureStorageGet(game.AuthManager.RefreshTokenKey));

            game.AuthManager = new AuthManager();
            await game.AuthManager.InitializeAuthentication();

            Assert.True(game.AuthManager.Status.LoggedIn);
            Assert.Equal(firstUser, game.AuthManager.Status.User.Id);
        }
    }
}
