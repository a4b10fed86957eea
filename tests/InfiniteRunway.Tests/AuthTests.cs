using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using InfiniteRunway.Server;
using Xunit;

namespace InfiniteRunway.Tests
{
    // Sign-in against the cloud stand-in: the refresh token is kept and the next start signs in with it.
    public class AuthTests
    {
        internal static CloudServer StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var server = new CloudServer(port);
            server.Start();
            FileSystem.AppDataRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            ApplicationSettings.Instance = new ApplicationSettings { CloudServer = server.Address };
            // The game reads its settings from Settings.json when it is made.
            Directory.CreateDirectory(FileSystem.AppDataRoot);
            File.WriteAllText(Path.Combine(FileSystem.AppDataRoot, "Settings.json"), "{\"CloudServer\":\"" + server.Address + "\"}");
            return server;
        }

        [Fact]
        public async Task ASecondStartSignsInWithTheStoredRefreshToken()
        {
            var server = StartServer();
            var game = new InfiniteRunwayGame();

            game.AuthManager = new AuthManager();
            await game.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, "forum-token");
            Guid firstUser = game.AuthManager.Status.User.Id;
            Assert.NotNull(Platform.SecureStorageGet(game.AuthManager.RefreshTokenKey));

            game.AuthManager = new AuthManager();
            await game.AuthManager.InitializeAuthentication();

            Assert.True(game.AuthManager.Status.LoggedIn);
            Assert.Equal(firstUser, game.AuthManager.Status.User.Id);
            server.Stop();
        }
    }
}
