/*
 * Plays a full Solo start on the UI thread and checks the cockpit's picture and engine sound. It
 * waits for aircraft models, swaps in a fresh Situation, taps Solo and OK and reaches the GamePage
 * through ReplayMenuTests.Unsaved. It then renders frames until the main render target shows
 * enough orange pixels, reads the engine sound's FMOD channel by reflection, and checks that its
 * frequency rises with the throttle and that it stops when the flight ends. The previous situation
 * is restored at the end.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class CockpitTests
    {
        readonly GameStart start;

        public CockpitTests(GameStart start)
        {
            this.start = start;
        }

        // Solo -> Fly as a new user, in the catalogue's first aircraft (the stand-in's Trainer): the cockpit camera sees its IRS display
        // drawing the aircraft's track and ground speed in orange on its model's instrument surface, and its engine
        // sounds on an FMOD channel whose pitch rises with the engine once the throttle is up.
        [Fact]
        public void TheTrainersCockpitShowsItsInstrumentsAndItsEngineSoundsWithTheThrottle()
        {
            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                // Runs at most 600 frames, about 10 s with Frame's 16 ms sleep, until aircraft
                // models are loaded.
                for (int i = 0; i < 600 && AircraftManager.AircraftDataModels.Count == 0; i++)
                    Frame();
                var situation = core.RunSituation;
                core.RunSituation = new Situation();
                core.ResetWeatherAndTimeConditions();
                core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5) };
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = container.CurrentPage;
                PageNavigationTests.Tap(menu.UIManager.FindControl("okButton"));
                ReplayMenuTests.Unsaved(start, menu);
                var game = Assert.IsType<GamePage>(container.CurrentPage);
                Assert.Equal("Trainer", core.Aircraft.AircraftDataModel.Name);
                Assert.IsType<HUDCockpitCamera>(core.CurrentCamera);

                var target = InfiniteRunwayGame.Instance.MainRenderTarget;
                var pixels = new Color[target.Width * target.Height];
                int orange = 0;
                // A pixel counts as orange when R > 200, 100 < G < 190 and B < 60: (255, 150, 0)
                // counts, (255, 200, 0) does not; the loop stops at 100 such pixels or after 600
                // frames.
                for (int i = 0; i < 600 && orange < 100; i++)
                {
                    Frame();
                    target.GetData(pixels);
                    orange = pixels.Count(c => c.R > 200 && c.G > 100 && c.G < 190 && c.B < 60);
                }
                Assert.True(orange >= 100, "orange pixels: " + orange);

                var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                // The private engines field is read as a sequence of (engine, sound) tuples;
                // Single expects exactly one engine.
                var (engine, sound) = ((IEnumerable)typeof(InfiniteRunwayCore.FlightSounds).GetField("engines", flags).GetValue(core.SoundManager))
                    .Cast<(IAircraftEngine, Alvatec.Framework.Audio.Sound)>().Single();
                var channel = (FMOD.Channel)typeof(Alvatec.Framework.Audio.Sound).GetField("channel", flags).GetValue(sound);
                bool playing = false;
                channel.isPlaying(ref playing);
                Assert.True(playing);
                // The engine is started and one frame rendered before the idle frequency is read,
                // so the comparison is between running states.
                engine.AutoStart(true);
                float idle = 0, up = 0;
                Frame();
                channel.getFrequency(ref idle);
                // Each of the 100 throttle-up commands is followed by a frame, so the engine and
                // its sound can follow the throttle.
                for (int i = 0; i < 100; i++)
                {
                    InfiniteRunwayGame.Instance.CommandManager.ThrottleUpCommand.Execute();
                    Frame();
                }
                channel.getFrequency(ref up);
                Assert.True(up > idle, idle + " -> " + up);

                // One frame after EndFlight the engine channel must no longer be playing.
                game.EndFlight();
                Frame();
                channel.isPlaying(ref playing);
                Assert.False(playing);
                container.GoBack();
                core.RunSituation = situation;
            });
        }

        /// <summary>
        /// Sleeps 16 ms before each frame, pacing the loops near 60 frames a second.
        /// </summary>
        void Frame()
        {
            Thread.Sleep(16);
            start.Game.RunOneFrame();
        }
    }
}
