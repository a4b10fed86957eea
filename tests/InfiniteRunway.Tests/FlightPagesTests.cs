using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class FlightPagesTests
    {
        readonly GameStart start;

        public FlightPagesTests(GameStart start)
        {
            this.start = start;
        }

        // The flight's time button opens the time page on the game's time; the hour slid there and applied is the
        // core's game time, and the page closes over the flight.
        [Fact]
        public void TheHourSlidOnTheFlightsTimePageIsTheCoresGameTime()
        {
            InPausedFlight(game =>
            {
                PageNavigationTests.Tap(game.UIManager.FindControl("TimeButton"));
                var select = Assert.IsType<SelectGameTime>(WindowContainer.Instance.CurrentPage);

                // The slider's middle is noon.
                PageNavigationTests.Tap(select.UIManager.FindControl("timeSlider"));
                PageNavigationTests.Tap(select.UIManager.FindControl("okButton"));
                Assert.Equal(12, InfiniteRunwayCore.Instance.TimeController.LocalGameTime.TimeOfDay.TotalHours, 3);
                Assert.Same(game, WindowContainer.Instance.CurrentPage);
            });
        }

        // The flight's weather button opens the weather page; the visibility slid there is the weather the core
        // flies in, and its ATIS page reads it.
        [Fact]
        public void TheVisibilitySlidOnTheFlightsWeatherPageIsTheCoresWeatherAndTheAtisReadsIt()
        {
            InPausedFlight(game =>
            {
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(game.UIManager.FindControl("WeatherButton"));
                var page = Assert.IsType<WeatherPage>(container.CurrentPage);
                start.Game.RunOneFrame();
                Assert.Equal("Dry", ((TextBlock)page.UIManager.FindControl("RainValueTextBlock")).Text);

                // The slider's middle is half the 50 km it reaches.
                PageNavigationTests.Tap(page.UIManager.FindControl("VisibilitySlider"));
                Assert.Equal(25000, InfiniteRunwayCore.Instance.CurrentSituation.Weather.Visibility);

                PageNavigationTests.Tap(page.UIManager.FindControl("ATISDataButton"));
                var atis = Assert.IsType<AtisPage>(container.CurrentPage);
                Assert.Contains("Visibility 15.5 mi", ((TextBlock)atis.Control).Text);
                container.GoBack();
                container.GoBack();
            });
        }

        // The flight's weight and balance button opens the weight and balance page over the flight.
        [Fact]
        public void TheFlightsWeightAndBalanceButtonOpensItsPage()
        {
            InPausedFlight(game =>
            {
                PageNavigationTests.Tap(game.UIManager.FindControl("WeightAndBalanceButton"));
                Assert.IsType<WeightAndBalancePage>(WindowContainer.Instance.CurrentPage);
                WindowContainer.Instance.GoBack();
                Assert.Same(game, WindowContainer.Instance.CurrentPage);
            });
        }

        // Flies the solo menu's situation in a plain aircraft and pauses it, as GamePageTests does, for the steps
        // on the pause panel; then ends the flight and goes back to the main menu, the weather as it was.
        void InPausedFlight(Action<GamePage> steps)
        {
            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                var weather = core.RunSituation.Weather;
                core.RunSituation.Weather = new WeatherState();
                core.RunSituation.AircraftModel = new AircraftDataModel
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
                core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5) };
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("okButton"));
                var game = Assert.IsType<GamePage>(container.CurrentPage);
                var menuButton = ((ContainerControl)game.UIManager.FindControl("inGameMenuGrid")).FindControl("menuButton");
                PageNavigationTests.Tap(menuButton);

                steps(game);

                PageNavigationTests.Tap(menuButton);
                game.EndFlight();
                game.Update(0.016f);
                container.GoBack();
                core.RunSituation.Weather = weather;
            });
        }
    }
}
