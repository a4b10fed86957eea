using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using InfiniteRunway.Server;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

// The GL tests' games share SDL, which is not to be disposed on one thread while another runs a game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InfiniteRunway.Tests
{
    // The program as it starts: the cloud stand-in on a free port, Settings.json pointing at it, the game run
    // until the main menu has shown for three frames. Needs a display (xvfb-run). The tests that need the game
    // share this one, apart from the other GL tests.
    public class GameStart : IDisposable
    {
        public class TestGame : InfiniteRunwayGame
        {
            public Type FirstPage;
            public bool Done;
            public int IntroFrames, Completions, CompletionThread;
            public readonly int RunThread = Environment.CurrentManagedThreadId;

            protected override void LoadContent()
            {
                base.LoadContent();
                InfiniteRunwayCore.Instance.InitializationCompleted += () => { Completions++; CompletionThread = Environment.CurrentManagedThreadId; };
            }

            protected override void Update(GameTime gameTime)
            {
                base.Update(gameTime);
                FirstPage ??= WindowContainer.Instance.CurrentPage.GetType();
                if (WindowContainer.Instance.CurrentPage is IntroPage)
                    IntroFrames++;
                // The tests begin once the catalogue's aircraft packages have come, as a flight needs them.
                Done |= IntroFrames >= 3 && PackageManager.CurrentTask == null && PackageManager.Tasks.IsEmpty || UptimeInSeconds > 120;
            }
        }

        public readonly CloudServer Server;
        public readonly TestGame Game;

        public GameStart()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new CloudServer(port);
            Server.Start();
            FileSystem.AppDataRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(FileSystem.AppDataRoot);
            File.WriteAllText(Path.Combine(FileSystem.AppDataRoot, "Settings.json"), "{\"CloudServer\":\"" + Server.Address + "\",\"TileServer\":\"" + Server.Address + "tiles/\"}");

            // MonoGame takes the first thread that used it for its UI thread: this one runs the game. Its window
            // loop (Run) crashes once another test's graphics device was disposed, so the frames are run here,
            // with the work other threads hand to the UI thread, as the window loop does.
            AsUIThread(() => { });
            Type threading = typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading");
            MethodInfo runUIThreadWork = threading.GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            Game = new TestGame();
            while (!Game.Done)
            {
                Game.RunOneFrame();
                runUIThreadWork.Invoke(null, null);
            }
            // The GL context is current on one thread at a time: this one lets it go for AsUIThread to take.
            context = SDL_GL_GetCurrentContext();
            SDL_GL_MakeCurrent(Game.Window.Handle, IntPtr.Zero);
        }

        IntPtr context;

        [DllImport("libSDL2-2.0.so.0")]
        static extern IntPtr SDL_GL_GetCurrentContext();

        [DllImport("libSDL2-2.0.so.0")]
        static extern IntPtr SDL_GL_GetCurrentWindow();

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_GL_MakeCurrent(IntPtr window, IntPtr context);

        // The pixels a control draws on black, in a target of its own size.
        public Color[] Drawn(UIControl control)
        {
            var device = Game.GraphicsDevice;
            var target = new RenderTarget2D(device, control.Bounds.Width, control.Bounds.Height);
            device.SetRenderTarget(target);
            device.Clear(Color.Black);
            Game.RenderingContext.Begin();
            control.Render(Game.RenderingContext);
            Game.RenderingContext.End();
            device.SetRenderTarget(null);
            var pixels = new Color[target.Width * target.Height];
            target.GetData(pixels);
            return pixels;
        }

        // Runs a test's steps as MonoGame's UI thread: xunit may run a test on another thread than the one that
        // started the game, and MonoGame would queue the steps' GPU uploads for a UI thread that no longer pumps.
        public void AsUIThread(Action steps)
        {
            FieldInfo mainThread = typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetField("_mainThreadId", BindingFlags.NonPublic | BindingFlags.Static);
            mainThread.SetValue(null, Environment.CurrentManagedThreadId);
            if (context == IntPtr.Zero)
            {
                steps();
                return;
            }
            // The steps' frames draw with the game's GL context, which goes back after them.
            IntPtr window = SDL_GL_GetCurrentWindow(), current = SDL_GL_GetCurrentContext();
            SDL_GL_MakeCurrent(Game.Window.Handle, context);
            try
            {
                steps();
            }
            finally
            {
                SDL_GL_MakeCurrent(window, current);
            }
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection : ICollectionFixture<GameStart>
    {
    }

    [Collection("Game")]
    public class StartGameTests
    {
        readonly GameStart start;

        public StartGameTests(GameStart start)
        {
            this.start = start;
        }

        [Fact]
        public void TheWindowShowsTheSplashScreenThenTheMainMenu()
        {
            Assert.Equal(typeof(SplashScreenPage), start.Game.FirstPage);
            Assert.True(start.Game.IntroFrames >= 3);
            Assert.True(InfiniteRunwayCore.Instance.InitializationComplete);
            Assert.Null(InfiniteRunwayCore.Instance.Exception);
            // The core finishes loading on a worker thread and reports it once, on the game's thread.
            Assert.Equal(1, start.Game.Completions);
            Assert.Equal(start.Game.RunThread, start.Game.CompletionThread);
            Assert.Equal(GameState.MainMenu, InfiniteRunwayCore.Instance.GameState);
        }

        [Fact]
        public void PausedCoreHoldsTheGameTimeAndDisablePauseKeepsItRunning()
        {
            var core = InfiniteRunwayCore.Instance;
            int pauses = 0;
            core.Paused += (s, e) => pauses++;

            core.IsPaused = true;
            DateTime held = core.TimeController.LocalGameTime;
            Thread.Sleep(20);
            core.BeginTick();
            Assert.Equal(held, core.TimeController.LocalGameTime);

            core.IsPaused = false;
            Thread.Sleep(20);
            core.BeginTick();
            Assert.True(core.TimeController.LocalGameTime > held);

            core.DisablePause = true;
            core.IsPaused = true;
            Assert.False(core.IsPaused);
            Assert.Equal(2, pauses);
            core.DisablePause = false;
        }
    }
}
