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
        // core's game time, and the page closes over the flight. Flown on, the sky the frames start on is the
        // time's: blue at noon, dark at midnight.
        [Fact]
        public void TheHourSlidOnTheFlightsTimePageIsTheCoresGameTimeAndItsSky()
        {
            InPausedFlight(game =>
            {
                var menuButton = ((ContainerControl)game.UIManager.FindControl("inGameMenuGrid")).FindControl("menuButton");
                PageNavigationTests.Tap(game.UIManager.FindControl("TimeButton"));
                var select = Assert.IsType<SelectGameTime>(WindowContainer.Instance.CurrentPage);

                // The slider's middle is noon.
                PageNavigationTests.Tap(select.UIManager.FindControl("timeSlider"));
                PageNavigationTests.Tap(select.UIManager.FindControl("okButton"));
                Assert.Equal(12, InfiniteRunwayCore.Instance.TimeController.LocalGameTime.TimeOfDay.TotalHours, 3);
                Assert.Same(game, WindowContainer.Instance.CurrentPage);
                PageNavigationTests.Tap(menuButton);
                start.Game.RunOneFrame();
                Color noon = InfiniteRunwayCore.Instance.Atmosphere.SkyColor;
                Assert.True(noon.B > 150 && noon.B > noon.R, noon.ToString());

                PageNavigationTests.Tap(menuButton);
                PageNavigationTests.Tap(game.UIManager.FindControl("TimeButton"));
                select = Assert.IsType<SelectGameTime>(WindowContainer.Instance.CurrentPage);
                select.DateTime = select.DateTime.Date;
                PageNavigationTests.Tap(select.UIManager.FindControl("okButton"));
                PageNavigationTests.Tap(menuButton);
                start.Game.RunOneFrame();
                Color midnight = InfiniteRunwayCore.Instance.Atmosphere.SkyColor;
                Assert.True(midnight.B < 20, midnight.ToString());
                PageNavigationTests.Tap(menuButton);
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

        // The time page (which nothing opens) of the core's situation: its Sunrise box sets the situation to sunrise.
        [Fact]
        public void TheTimePagesSunriseBoxSetsTheCoresSituationToSunrise()
        {
            start.AsUIThread(() =>
            {
                var situation = InfiniteRunwayCore.Instance.RunSituation;
                var (time, preset) = (situation.LocalTime, situation.TimePreset);
                var page = new TimePage { Situation = situation };
                WindowContainer.Instance.Navigate(page);
                start.Game.RunOneFrame();

                PageNavigationTests.Tap(FindCheckBox(page.UIManager.Children, "Sunrise"));
                Assert.Equal(TimePreset.Sunrise, situation.TimePreset);
                Assert.Equal(6, situation.LocalTime.Hour);

                WindowContainer.Instance.GoBack();
                situation.LocalTime = time;
                situation.TimePreset = preset;
            });
        }

        // The location page (which nothing opens) for picking an ATC facility lists the frequencies of the
        // situation's airport; its first row, selected, is that facility picked on the map.
        [Fact]
        public void TheLocationPagesFirstAtcFacilityIsPickedOnItsMap()
        {
            start.AsUIThread(() =>
            {
                var situation = InfiniteRunwayCore.Instance.RunSituation;
                var tower = new Frequency(118300, FrequencyType.Tower, "Zurich Tower") { FrequencyID = Guid.NewGuid() };
                situation.CurrentAirport = new AirportDefinition { ICAO = "LSZH", Location = new Coordinate(8.55, 47.46) };
                situation.CurrentAirport.Frequencies.Add(tower);

                var page = new LocationPage(situation, true);
                WindowContainer.Instance.Navigate(page);
                start.Game.RunOneFrame();

                var map = (MapControl)page.UIManager.FindControl("LocationPageMapControl");
                Assert.Same(tower, Assert.IsType<ATCItem>(map.SelectedItem).MapDataItem.Entry);
                Assert.Single(((ControlsListBox)page.UIManager.FindControl("ATCFacilitiesListBox")).Children);

                WindowContainer.Instance.GoBack();
                situation.CurrentAirport = null;
            });
        }

        static CheckBox FindCheckBox(System.Collections.Generic.IEnumerable<UIControl> controls, string text)
        {
            foreach (var control in controls)
            {
                var found = (control as CheckBox)?.Text == text ? (CheckBox)control : FindCheckBox(control.Children, text);
                if (found != null)
                    return found;
            }
            return null;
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
                core.RunSituation.AircraftModel = GamePageTests.PlainAircraft();
                core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5) };
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = container.CurrentPage;
                PageNavigationTests.Tap(menu.UIManager.FindControl("okButton"));
                // Without a network the menu first asks (on the next frame) whether to fly unsaved; its OK flies.
                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    start.Game.RunOneFrame();
                    PageNavigationTests.Tap(menu.UIManager.FindControl("mainActionButton"));
                }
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
