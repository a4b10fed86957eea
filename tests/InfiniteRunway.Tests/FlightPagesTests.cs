using System;
using System.Linq;
using System.Reflection;
using System.Threading;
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

        // A flight from KSFO, whose report the stand-in holds: its weather page shows the report's temperature and
        // dry air, its ATIS page the report, and the report's wind (120 at 14 kt) is the air the aircraft flies in.
        // The visibility slid on the weather page is the atmosphere's at once. A station the stand-in holds no report
        // for has no ATIS, and the page still goes back.
        [Fact]
        public void TheDepartureAirportsReportIsTheFlightsWeatherAndItsWindTheAircraftsAir()
        {
            InPausedFlight(game =>
            {
                var container = WindowContainer.Instance;
                var core = InfiniteRunwayCore.Instance;
                var menuButton = ((ContainerControl)game.UIManager.FindControl("inGameMenuGrid")).FindControl("menuButton");
                PageNavigationTests.Tap(menuButton);
                // The report comes down and is applied in the flight's weather updates, within seconds.
                for (var watch = System.Diagnostics.Stopwatch.StartNew(); watch.ElapsedMilliseconds < 40000 && core.CurrentSituation.Weather.WindVelocity == 0;)
                {
                    Thread.Sleep(20);
                    start.Game.RunOneFrame();
                }
                Assert.Null(core.Exception);
                Assert.Equal(120, core.CurrentSituation.Weather.WindDirection);
                Assert.Equal(14, FlightSimUtils.ConvertMetersPerSecToKnots(core.CurrentSituation.Weather.WindVelocity), 1);
                start.Game.RunOneFrame();
                // The air the aircraft flies in moves over the ground at 14 kt toward 300 (east X, north -Z).
                Vector3 air = UserAircraft.Instance.AircraftPhysics.LinearVelocity - UserAircraft.Instance.State.TrueAirspeedVector;
                Assert.Equal(14, FlightSimUtils.ConvertMetersPerSecToKnots(new Vector2(air.X, air.Z).Length()), 0.5);
                Assert.Equal(300, MathHelper.ToDegrees(MathF.Atan2(air.X, -air.Z)) + 360, 1);
                PageNavigationTests.Tap(menuButton);

                PageNavigationTests.Tap(game.UIManager.FindControl("WeatherButton"));
                var page = Assert.IsType<WeatherPage>(container.CurrentPage);
                start.Game.RunOneFrame();
                Assert.Equal("Dry", ((TextBlock)page.UIManager.FindControl("RainValueTextBlock")).Text);
                Assert.StartsWith("13°", ((TextBlock)page.UIManager.FindControl("TemperatureValueTextBlock")).Text);

                // The slider's middle is half the 50 km it reaches.
                PageNavigationTests.Tap(page.UIManager.FindControl("VisibilitySlider"));
                Assert.Equal(25000, core.CurrentSituation.Weather.Visibility);
                Assert.Equal(25000, SimInterface.Instance.Atmosphere.Visibility);

                PageNavigationTests.Tap(page.UIManager.FindControl("ATISDataButton"));
                var atis = Assert.IsType<AtisPage>(container.CurrentPage);
                Assert.Equal("ATIS " + start.Server.Metars["KSFO"], AtisText(atis));
                container.GoBack();

                string report = start.Server.Metars["KSFO"];
                start.Server.Metars.Remove("KSFO");
                PageNavigationTests.Tap(page.UIManager.FindControl("ATISDataButton"));
                atis = Assert.IsType<AtisPage>(container.CurrentPage);
                Assert.Equal("No ATIS for KSFO", AtisText(atis));
                start.Server.Metars["KSFO"] = report;
                start.Game.RunOneFrame();
                PageNavigationTests.Tap(atis.Footer.Control);
                Assert.Same(page, container.CurrentPage);
                container.GoBack();
            }, "KSFO");
        }

        // The ATIS page's text once the stand-in has answered.
        string AtisText(AtisPage atis)
        {
            var text = (TextBlock)atis.Control;
            LogbookTests.WaitFor(() => !text.Text.StartsWith("Asking"), start.Game.RunOneFrame);
            return text.Text;
        }

        // The flight's weight and balance button opens the page on the Trainer's loads: its fuel, the total weight.
        // A fuel reset is the aircraft's fuel and weight, kept when the page is left and opened again.
        [Fact]
        public void TheWeightAndBalancePagesFuelIsTheAircraftsAndIsKept()
        {
            InPausedFlight(game =>
            {
                var container = WindowContainer.Instance;
                var aircraft = InfiniteRunwayCore.Instance.Aircraft;
                PageNavigationTests.Tap(game.UIManager.FindControl("WeightAndBalanceButton"));
                var page = Assert.IsType<WeightAndBalancePage>(container.CurrentPage);
                start.Game.RunOneFrame();
                var fuel = Assert.Single(Rows(page));
                Assert.Equal(("Fuel", 100f), (fuel.DataModel.Name, fuel.DataModel.Mass));
                Assert.Equal("Total: 1000 kg", ((TextBlock)page.UIManager.FindControl("totalWeightTextBlock")).Text);

                PageNavigationTests.Tap(page.UIManager.FindControl("reset75PercentButton"));
                Assert.Equal(150, fuel.ValueSlider.Value);
                Assert.Equal("Total: 1050 kg", ((TextBlock)page.UIManager.FindControl("totalWeightTextBlock")).Text);
                Assert.Equal(1050, aircraft.Configuration.Weight);

                PageNavigationTests.Tap(page.UIManager.FindControl("backButton"));
                Assert.Same(game, container.CurrentPage);
                Assert.Equal(150, AircraftManager.Instance.WeightAndBalance.AircraftData.Single(a => a.ID == aircraft.Configuration.ID).WeightPoints.Single().Mass);
                PageNavigationTests.Tap(game.UIManager.FindControl("WeightAndBalanceButton"));
                page = Assert.IsType<WeightAndBalancePage>(container.CurrentPage);
                start.Game.RunOneFrame();
                Assert.Equal(150, Assert.Single(Rows(page)).DataModel.Mass);

                PageNavigationTests.Tap(page.UIManager.FindControl("reset50PercentButton"));
                container.GoBack();
            }, "KSFO");
        }

        static WeightAndBalanceList.WeightItemControl[] Rows(WeightAndBalancePage page)
        {
            var list = ((ContainerControl)page.UIManager.FindControl("containerGrid")).Children.OfType<WeightAndBalanceList>().Single();
            return ((ContainerControl)list.Child).Children.OfType<WeightAndBalanceList.WeightItemControl>().ToArray();
        }

        // The time page (which nothing opens) of the core's situation: its Sunrise box sets the situation to sunrise,
        // and its time-of-day slider, tapped in its middle, to noon.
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
                PageNavigationTests.Tap(FindSlider(page.UIManager.Children));
                Assert.Equal(12, situation.LocalTime.Hour);

                WindowContainer.Instance.GoBack();
                situation.LocalTime = time;
                situation.TimePreset = preset;
            });
        }

        // The time page of a situation on a February day of 2018, no leap year, labels its year 2018.
        [Fact]
        public void TheTimePageLabelsAFebruaryDayOfANonLeapYearWithItsYear()
        {
            start.AsUIThread(() =>
            {
                var page = new TimePage { Situation = new Situation { LocalTime = new DateTime(2018, 2, 10, 12, 0, 0) } };
                WindowContainer.Instance.Navigate(page);
                start.Game.RunOneFrame();
                Assert.Equal("2018", ((TextBlock)typeof(TimePage).GetField("yearTextBlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page)).Text);
                WindowContainer.Instance.GoBack();
            });
        }

        // Frames of the flight until the condition holds, ten seconds' worth at most.
        void FramesUntil(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
            {
                Thread.Sleep(16);
                start.Game.RunOneFrame();
            }
        }

        // The Trainer's flaps step through the settings of its configuration: Flaps down tapped twice on its HUD reads
        // the last, 20 degrees, to which its wings' flap sections deflect (their lift tables are read at it); Flaps up
        // takes them back a setting.
        [Fact]
        public void TheTrainersFlapsStepThroughItsConfigurationsSettingsOntoItsWingsFlapSections()
        {
            InPausedFlight(game =>
            {
                var hud = (ContainerControl)game.UIManager.FindControl("inGameMenuGrid");
                PageNavigationTests.Tap(hud.FindControl("menuButton"));
                UserAircraft aircraft = InfiniteRunwayCore.Instance.Aircraft;
                var flaps = aircraft.Wings.SelectMany(w => (WingSection[])typeof(Wing).GetField("wingSections", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w)).Where(s => s.ControlSurfaceType == eSections.LeftFlap || s.ControlSurfaceType == eSections.RightFlap).ToList();
                var label = (TextBlock)hud.FindControl("flapsIndicatorLabel");

                PageNavigationTests.Tap(hud.FindControl("flapsDownButton"));
                PageNavigationTests.Tap(hud.FindControl("flapsDownButton"));
                FramesUntil(() => label.Text == "20 Deg" && aircraft.EnablePhysics && flaps[0].AileronAngle > 19.9);
                Assert.Equal("20 Deg", label.Text);
                Assert.Equal(4, flaps.Count);
                Assert.All(flaps, section => Assert.Equal(20, section.AileronAngle, 0));

                PageNavigationTests.Tap(hud.FindControl("flapsUpButton"));
                FramesUntil(() => label.Text == "10 Deg");
                Assert.Equal(1, aircraft.FlapsIndex);
                Assert.Equal("10 Deg", label.Text);
                PageNavigationTests.Tap(hud.FindControl("flapsUpButton"));
                Assert.Equal(0f, aircraft.FlightCommands.FlapsAmount);
            }, "KSFO");
        }

        // Trim up tapped on the Trainer's HUD trims as the Home key does: the trim moves, its label reads the trim's
        // deflection, and the elevator, which carries the trim, deflects that much further nose up (negative).
        [Fact]
        public void TrimUpOnTheTrainersHudTrimsItsElevatorNoseUp()
        {
            InPausedFlight(game =>
            {
                var hud = (ContainerControl)game.UIManager.FindControl("inGameMenuGrid");
                PageNavigationTests.Tap(hud.FindControl("menuButton"));
                FlightCommands commands = InfiniteRunwayCore.Instance.Aircraft.FlightCommands;
                ControlSurface elevator = InfiniteRunwayCore.Instance.Aircraft.ControlSurfaceManager.GetControlSurface(eSections.Elevator);
                var label = (TextBlock)hud.FindControl("trimLabel");

                for (int i = 0; i < 4; i++)
                    PageNavigationTests.Tap(hud.FindControl("trimUpButton"));
                FramesUntil(() => label.Text == "-0.2" && Math.Abs(elevator.AileronAngle + commands.Pitch + 0.2f) < 0.001f);
                Assert.Equal(200f, commands.ElevatorTrimAxis.Value);
                Assert.Equal("-0.2", label.Text);
                Assert.Equal(-commands.Pitch - 0.2f, elevator.AileronAngle, 2);

                for (int i = 0; i < 4; i++)
                    PageNavigationTests.Tap(hud.FindControl("trimDownButton"));
                start.Game.RunOneFrame();
                Assert.Equal(0f, commands.ElevatorTrimAxis.Value);
            }, "KSFO");
        }

        // The Trainer's throttle slider shows its throttle: idle (the throttle axis at 1000) at the slider's bottom.
        [Fact]
        public void TheTrainersThrottleSliderShowsIdleAtItsBottom()
        {
            InPausedFlight(game =>
            {
                PageNavigationTests.Tap(((ContainerControl)game.UIManager.FindControl("inGameMenuGrid")).FindControl("menuButton"));
                start.Game.RunOneFrame();
                Assert.Equal(1000, InfiniteRunwayCore.Instance.Aircraft.FlightCommands.ThrottleAxis.OverrideValue);
                Assert.Equal(-1000, ((Slider)game.UIManager.FindControl("throttleSlider")).Value);
            }, "KSFO");
        }

        // The Trainer has no spoilers: its HUD has no Spoilers toggle, which showing the flight's buttons would show.
        [Fact]
        public void TheTrainersHudHasNoSpoilersToggle()
        {
            InPausedFlight(game => Assert.Null(game.UIManager.FindControl("spoilersButton")), "KSFO");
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

        static Slider FindSlider(System.Collections.Generic.IEnumerable<UIControl> controls)
        {
            return controls.OfType<Slider>().FirstOrDefault() ?? controls.Select(c => FindSlider(c.Children)).FirstOrDefault(s => s != null);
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
        // on the pause panel; then ends the flight and goes back to the main menu, the weather (and the air's) as it
        // was. From an airport, the flight is the catalogue's aircraft's from that airport picked on the world map.
        void InPausedFlight(Action<GamePage> steps, string airport = null)
        {
            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                var weather = core.RunSituation.Weather;
                core.RunSituation.Weather = new WeatherState();
                core.RunSituation.AircraftModel = airport == null ? GamePageTests.PlainAircraft() : AircraftManager.AircraftDataModels.Single(a => a.Name == "Trainer");
                core.RunSituation.StartLocation = new SituationStartLocation { Location = new Coordinate(8.5, 47.5) };
                var container = WindowContainer.Instance;
                PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("soloButton"));
                var menu = container.CurrentPage;
                if (airport != null)
                {
                    PageNavigationTests.Tap(menu.UIManager.FindControl("locationButton"));
                    var map = (MapControl)typeof(WorldMapPage).GetField("mapControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(container.CurrentPage);
                    map.SelectedItem = core.AviationDataManager.GetAirportDefinition(airport);
                    container.GoBack();
                }
                PageNavigationTests.Tap(menu.UIManager.FindControl("okButton"));
                ReplayMenuTests.Unsaved(start, menu);
                var game = Assert.IsType<GamePage>(container.CurrentPage);
                var menuButton = ((ContainerControl)game.UIManager.FindControl("inGameMenuGrid")).FindControl("menuButton");
                PageNavigationTests.Tap(menuButton);

                try
                {
                    steps(game);
                }
                finally
                {
                    // Whatever step fails, the flight ends and the main menu shows for the tests after it.
                    for (int i = 0; i < 3 && container.CurrentPage != game; i++)
                        container.GoBack();
                    if (core.PausedState)
                        PageNavigationTests.Tap(menuButton);
                    game.EndFlight();
                    game.Update(0.016f);
                    container.GoBack();
                    core.RunSituation.Weather = weather;
                    // The flight's weather leaves with it: the tests after it fly in still air.
                    InfiniteRunwayGame.Instance.WeatherManagerService.UpdateAtmosphereInfo(true);
                    SimInterface.Instance.Atmosphere.Wind = Vector3.Zero;
                }
            });
        }
    }
}
