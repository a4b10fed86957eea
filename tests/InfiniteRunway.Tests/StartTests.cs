using System;
using System.Threading;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    // The splash screen waits for the core: it loads on a worker thread (creating graphics resources
    // through the game loop) and reports completion on the thread that ticks it. Needs a display
    // (xvfb-run); MonoGame runs one game loop a process, so the tests share one.
    [Collection("Instruments")]
    public class StartTests : IClassFixture<StartTests.CoreGame>
    {
        public class CoreGame : Game
        {
            public InfiniteRunwayCore Core;
            public int Completions, CompletionThread, Frames, RunThread;

            public CoreGame()
            {
                new GraphicsDeviceManager(this);
                RunThread = Environment.CurrentManagedThreadId;
                Run();
            }

            protected override void LoadContent()
            {
                Core = new InfiniteRunwayCore(GraphicsDevice);
                Core.InitializationCompleted += () => { Completions++; CompletionThread = Environment.CurrentManagedThreadId; };
            }

            protected override void Update(GameTime gameTime)
            {
                Core.BeginTick();
                if (++Frames == 600 || Core.InitializationComplete && Frames > 3)
                    Exit();
            }
        }

        readonly CoreGame game;

        public StartTests(CoreGame game)
        {
            this.game = game;
        }

        [Fact]
        public void CoreCompletesLoadingOnceOnTheTickingThread()
        {
            Assert.True(game.Core.InitializationComplete);
            Assert.Null(game.Core.Exception);
            Assert.Equal(1, game.Completions);
            Assert.Equal(game.RunThread, game.CompletionThread);
            Assert.Equal(GameState.MainMenu, game.Core.GameState);
        }

        [Fact]
        public void PausedCoreHoldsTheGameTimeAndDisablePauseKeepsItRunning()
        {
            var core = game.Core;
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
        }
    }
}
