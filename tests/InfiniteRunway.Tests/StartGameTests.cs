using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using InfiniteRunway.Server;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    // The program's start: the window opens on the splash screen, the core loads, the main menu shows.
    // Needs a display (xvfb-run); MonoGame runs one game loop a process, so this replaces StartTests' loop.
    [Collection("Instruments")]
    public class StartGameTests
    {
        class TestGame : InfiniteRunwayGame
        {
            public Type FirstPage;
            public int IntroFrames;

            protected override void Update(GameTime gameTime)
            {
                base.Update(gameTime);
                FirstPage ??= WindowContainer.Instance.CurrentPage.GetType();
                if (WindowContainer.Instance.CurrentPage is IntroPage)
                    IntroFrames++;
                if (IntroFrames == 3 || gameTime.TotalGameTime.TotalSeconds > 60)
                    Exit();
            }
        }

        [Fact]
        public void TheWindowShowsTheSplashScreenThenTheMainMenu()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new CloudServer(port);
            server.Start();
            FileSystem.AppDataRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(FileSystem.AppDataRoot);
            File.WriteAllText(Path.Combine(FileSystem.AppDataRoot, "Settings.json"), "{\"CloudServer\":\"" + server.Address + "\"}");

            var game = new TestGame();
            game.Run();

            Assert.Equal(typeof(SplashScreenPage), game.FirstPage);
            Assert.Equal(3, game.IntroFrames);
            Assert.True(InfiniteRunwayCore.Instance.InitializationComplete);
            server.Stop();
        }
    }
}
