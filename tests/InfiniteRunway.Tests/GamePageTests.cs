using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class GamePageTests
    {
        readonly GameStart start;

        public GamePageTests(GameStart start)
        {
            this.start = start;
        }

        // An aircraft with a body, flaps and trim and nothing else, for the HUD's controls to bind to.
        internal static AircraftDataModel PlainAircraft()
        {
            return new AircraftDataModel
            {
                Configuration = new AircraftConfiguration
                {
                    WeightPointDefinitions = new[] { new WeightPointDefinition(Vector3.Zero, new Vector3(2, 1, 6), 1000) },
                    WheelDefinitions = new WheelDefinition[0],
                    EngineDefinitions = new EngineDefinition[0],
                    FlapsStates = new[] { 0f, 20f },
                    ControlSurfacesDefinitions = new[]
                    {
                        new ControlSurfaceDefinition { ControlSurfaceType = ControlSurfaceType.Flaps },
                        new ControlSurfaceDefinition { ControlSurfaceType = ControlSurfaceType.ElevatorTrim }
                    }
                }
            };
        }

        // Fly on the solo flight menu opens the game page: the flight of the menu's situation plays with its HUD
        // over it; ending the flight through the back key takes the aircraft away and the page goes back to the menu.
        [Fact]
        public void FlyOnTheSoloMenuOpensTheFlightWithItsHudAndEndingItReturnsToTheMenu()
        {
            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                core.RunSituation.AircraftModel = PlainAircraft();
                core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5) };
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = Assert.IsType<MenuPageBase>(container.CurrentPage);

                PageNavigationTests.Tap(menu.UIManager.FindControl("okButton"));
                // Without a network the menu first asks (on the next frame) whether to fly unsaved; its OK flies.
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    start.Game.RunOneFrame();
                    PageNavigationTests.Tap(menu.UIManager.FindControl("mainActionButton"));
                }
                var game = Assert.IsType<GamePage>(container.CurrentPage);
                Assert.Equal(GameState.Playing, core.GameState);
                Assert.Same(core.Aircraft, game.Aircraft);
                Assert.NotNull(Hud2.Instance);
                Assert.IsType<ValueScaleControl>(game.UIManager.FindControl("airspeedIndicator"));
                // The aircraft is held until the ground under it has loaded, then falls onto it.
                Vector3 before = core.Aircraft.State.Position;
                for (int i = 0; i < 600 && core.Aircraft.State.Position == before; i++)
                {
                    Thread.Sleep(16);
                    start.Game.RunOneFrame();
                }
                Assert.Same(game, container.CurrentPage);
                Assert.NotEqual(before, core.Aircraft.State.Position);
                // The frame shows the scene under the HUD: the renderer's clear paints the sky's colour where the main
                // menu's Solo tile was drawn before, and the sky pass only adds the sun (far from this pixel).
                var target = InfiniteRunwayGame.Instance.MainRenderTarget;
                var pixel = new Color[1];
                target.GetData(0, new Rectangle(target.Width / 6, target.Height * 2 / 5, 1, 1), pixel, 0, 1);
                Assert.Equal(core.Atmosphere.SkyColor, pixel[0]);
                // Below the horizon the ground shows once the planet's tiles came from the stand-in server: its one
                // colour, (99, 105, 66) at 5-6-5 bits.
                for (int i = 0; i < 600 && pixel[0] == core.Atmosphere.SkyColor; i++)
                {
                    Thread.Sleep(16);
                    start.Game.RunOneFrame();
                    target.GetData(0, new Rectangle(target.Width / 6, target.Height * 4 / 5, 1, 1), pixel, 0, 1);
                }
                Assert.Equal(new Color(99, 105, 66), pixel[0]);
                // The airspeed and altitude scales draw in their slots: their top mark's white bar, beside its label.
                foreach (string scale in new[] { "airspeedIndicator", "altimeter" })
                {
                    Rectangle slot = game.UIManager.FindControl(scale).Bounds;
                    target.GetData(0, new Rectangle(slot.X + slot.Height * 2 + 30, slot.Y + 2, 1, 1), pixel, 0, 1);
                    Assert.True(pixel[0].R > 190 && pixel[0].B > 190, scale);
                }

                // A system message sent during the flight shows in the page's warning control.
                SystemMessaging.Send("AUTOPILOT DISENGAGED", TimeSpan.FromSeconds(3), MessageType.MasterWarning);
                Assert.True(Assert.Single(game.UIManager.Children.OfType<WarningMessageControl>()).IsVisible);

                // The in-game menu button pauses the flight under the pause panel, whose weather button opens the
                // weather page over the flight.
                var menuButton = ((ContainerControl)game.UIManager.FindControl("inGameMenuGrid")).FindControl("menuButton");
                PageNavigationTests.Tap(menuButton);
                Assert.True(core.IsPaused);
                Assert.True(game.UIManager.FindControl("PausedGamePanel").IsVisible);
                PageNavigationTests.Tap(game.UIManager.FindControl("WeatherButton"));
                Assert.IsType<WeatherPage>(container.CurrentPage);
                container.GoBack();
                Assert.Same(game, container.CurrentPage);

                // Its time button opens the time page on the flight's time, whose OK sets it and returns.
                PageNavigationTests.Tap(game.UIManager.FindControl("TimeButton"));
                var time = Assert.IsType<SelectGameTime>(container.CurrentPage);
                Assert.Equal(core.TimeController.LocalGameTime, time.DateTime);
                time.DateTime = time.DateTime.Date.AddHours(12);
                start.Game.RunOneFrame();
                PageNavigationTests.Tap(time.UIManager.FindControl("okButton"));
                Assert.Same(game, container.CurrentPage);
                Assert.Equal(new TimeSpan(12, 0, 0), core.TimeController.LocalGameTime.TimeOfDay);
                PageNavigationTests.Tap(menuButton);
                Assert.False(core.IsPaused);
                Assert.Null(core.Exception);

                // The back key (Escape) asks whether to leave the flight; its OK ends the flight and the menu shows.
                var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                keys.Add(Keys.Escape);
                start.Game.RunOneFrame();
                keys.Remove(Keys.Escape);
                start.Game.RunOneFrame();
                Assert.Same(game, container.CurrentPage);
                PageNavigationTests.Tap(game.UIManager.FindControl("mainActionButton"));
                start.Game.RunOneFrame();
                Assert.Same(menu, container.CurrentPage);
                Assert.Null(core.Aircraft);
                Assert.Null(Hud2.Instance);
                // The HUD key does nothing on the menu.
                InfiniteRunwayGame.Instance.CommandManager.ToggleHUD.Execute();
                Assert.Equal(GameState.MainMenu, core.GameState);
                container.GoBack();
            });
        }

        // In a flight from the solo menu at San Francisco (runway 10L-28R), paused by the in-game menu: its reset on
        // final approach opens the paused page with the aircraft 3 NM out on the extended centre line of the runway end
        // nearest it, 3 degrees above, heading down the runway at the reset speed; Resume flies on. Flown nose down into
        // the ground it never goes below it, and the crash panel shows; its take-off reset puts the aircraft at rest on
        // the nearest end and closes the panel. After a few seconds' roll, 20 seconds ago takes it back to the oldest
        // state kept, at rest with the throttle at idle. Escape and OK then end the flight; the next starts with the stick
        // centred.
        [Fact]
        public void TheResetsPlaceTheAircraftAndTheCrashPanelStartsTheFlightAgain()
        {
            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                var container = WindowContainer.Instance;
                var situation = core.RunSituation;
                core.RunSituation = new Situation();
                core.ResetWeatherAndTimeConditions();
                AirportDefinition airport = core.AviationDataManager.GetAirportDefinition("KSFO");
                RunwayDefinition runway = airport.Runways[0];
                core.RunSituation.StartLocation = new SituationStartLocation { AirportDefinition = airport, Location = runway.LowEnd.Location, RunwayDefinition = runway, RunwayEnd = RunwayEnd.Low };
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = container.CurrentPage;
                PageNavigationTests.Tap(menu.UIManager.FindControl("okButton"));
                ReplayMenuTests.Unsaved(start, menu);
                var game = Assert.IsType<GamePage>(container.CurrentPage);
                UserAircraft aircraft = core.Aircraft;
                void Frames(int count)
                {
                    for (int i = 0; i < count; i++)
                    {
                        Thread.Sleep(16);
                        start.Game.RunOneFrame();
                    }
                }
                void Near(double expected, double actual, double tolerance) => Assert.InRange(actual, expected - tolerance, expected + tolerance);
                var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                void Press(Keys key, int times)
                {
                    for (int i = 0; i < times; i++)
                    {
                        keys.Add(key);
                        start.Game.RunOneFrame();
                        keys.Remove(key);
                        start.Game.RunOneFrame();
                    }
                }
                LogbookTests.WaitFor(() => aircraft.EnablePhysics, () => start.Game.RunOneFrame());
                var menuButton = ((ContainerControl)game.UIManager.FindControl("inGameMenuGrid")).FindControl("menuButton");

                PageNavigationTests.Tap(menuButton);
                PageNavigationTests.Tap(game.UIManager.FindControl("ResetFinalApproachButton"));
                var paused = Assert.IsType<ResetPage>(container.CurrentPage);
                Assert.True(core.IsPaused);
                Coordinate place = aircraft.State.Location, threshold = runway.LowEnd.Location;
                Near(5556, Coordinate.Distance(place, threshold), 1);
                Near(runway.LowEnd.Heading, aircraft.State.HeadingTrue, 0.1);
                Near(runway.LowEnd.Heading, Geodesy.Bearing(place.LatitudeRad, place.LongitudeRad, threshold.LatitudeRad, threshold.LongitudeRad), 0.1);
                Near(FlightSimUtils.ConvertMetersToFeet(threshold.Altitude + 5556 * Math.Tan(MathHelper.ToRadians(3))), aircraft.State.AltitudeMSL, 1);
                Near(62, aircraft.State.GroundSpeedKts, 0.5);
                PageNavigationTests.Tap(paused.UIManager.FindControl("resumeButton"));
                Assert.Same(game, container.CurrentPage);
                Assert.False(core.IsPaused);

                bool crashed = false;
                aircraft.Crashed += (sender, e) => crashed = true;
                Press(Keys.Up, 20);
                float lowest = float.MaxValue;
                for (int i = 0; i < 1200 && !crashed; i++)
                {
                    Frames(1);
                    lowest = Math.Min(lowest, aircraft.State.AltitudeMSL);
                }
                Assert.True(crashed);
                Assert.True(lowest > 0);
                Assert.True(game.UIManager.FindControl("CrashGamePanel").IsVisible);
                Assert.Equal("Crash", ((TextBlock)game.UIManager.FindControl("CrashPageTitleTextBlock")).Text);

                PageNavigationTests.Tap(game.UIManager.FindControl("CrashPageResetTakeoffButton"));
                paused = Assert.IsType<ResetPage>(container.CurrentPage);
                Assert.False(game.UIManager.FindControl("CrashGamePanel").IsVisible);
                RunwayEndDefinition end = new[] { runway.LowEnd, runway.HighEnd }.MinBy(e => Coordinate.Distance(aircraft.State.Location, e.Location));
                Assert.True(Coordinate.Distance(aircraft.State.Location, end.Location) < 1);
                Near(end.Heading, aircraft.State.HeadingTrue, 0.1);
                Assert.Equal(0, aircraft.State.GroundSpeed);
                PageNavigationTests.Tap(paused.UIManager.FindControl("resumeButton"));
                // Within 20 seconds of the reset, the oldest state kept is the first after it.
                var clock = Stopwatch.StartNew();
                while (clock.ElapsedMilliseconds < 1500)
                    Frames(1);
                Press(Keys.PageUp, 10);
                while (aircraft.State.GroundSpeed < 2 && clock.ElapsedMilliseconds < 15000)
                    Frames(1);
                Assert.True(aircraft.State.GroundSpeed >= 2);

                PageNavigationTests.Tap(menuButton);
                PageNavigationTests.Tap(game.UIManager.FindControl("Reset20SecsAgoButton"));
                paused = Assert.IsType<ResetPage>(container.CurrentPage);
                Assert.True(Coordinate.Distance(aircraft.State.Location, end.Location) < 1);
                Assert.True(aircraft.State.GroundSpeed < 0.1f);
                Assert.Equal(1000, aircraft.FlightCommands.ThrottleAxis.OverrideValue);
                PageNavigationTests.Tap(paused.UIManager.FindControl("resumeButton"));

                game.OnBackKeyPressed();
                start.Game.RunOneFrame();
                PageNavigationTests.Tap(game.UIManager.FindControl("mainActionButton"));
                start.Game.RunOneFrame();
                Assert.Same(menu, container.CurrentPage);
                Assert.Null(core.Aircraft);
                Assert.Null(core.Exception);
                // The stick, full nose down since the dive, is centred for the next flight.
                PageNavigationTests.Tap(menu.UIManager.FindControl("okButton"));
                ReplayMenuTests.Unsaved(start, menu);
                Assert.Equal(0, core.Aircraft.FlightCommands.PitchAxis.OverrideValue);
                game = Assert.IsType<GamePage>(container.CurrentPage);
                game.EndFlight();
                game.Update(0.016f);
                container.GoBack();
                core.RunSituation = situation;
            });
        }
    }
}
