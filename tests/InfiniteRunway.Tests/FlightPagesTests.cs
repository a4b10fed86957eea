using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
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

        // The time page opens as the flight's time button opens it, on the game's time; the hour slid there and
        // applied is the core's game time.
        [Fact]
        public void TheHourSlidOnTheTimePageIsTheCoresGameTime()
        {
            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                var container = WindowContainer.Instance;
                var before = container.CurrentPage;
                var select = new SelectGameTime();
                select.DateTime = core.TimeController.LocalGameTime;
                select.AppliedHandler = (gameTime) =>
                {
                    core.TimeController.BeginGameTimeSet(gameTime);
                    before.UIManager.PopCurrentPage();
                };
                before.UIManager.AddPage(select);

                // The slider's middle is noon.
                PageNavigationTests.Tap(select.UIManager.FindControl("timeSlider"));
                PageNavigationTests.Tap(select.UIManager.FindControl("okButton"));
                Assert.Equal(12, core.TimeController.LocalGameTime.TimeOfDay.TotalHours, 3);
                Assert.Same(before, container.CurrentPage);
            });
        }

        // The weather page opens as the flight's weather button opens it; the visibility slid there is the weather
        // the core flies in, and its ATIS page reads it.
        [Fact]
        public void TheVisibilitySlidOnTheWeatherPageIsTheCoresWeatherAndTheAtisReadsIt()
        {
            start.AsUIThread(() =>
            {
                var weather = InfiniteRunwayCore.Instance.CurrentSituation.Weather;
                float visibility = weather.Visibility;
                var container = WindowContainer.Instance;
                container.CurrentPage.UIManager.AddPage(new WeatherPage());
                var page = Assert.IsType<WeatherPage>(container.CurrentPage);
                start.Game.RunOneFrame();
                Assert.Equal("Dry", ((TextBlock)page.UIManager.FindControl("RainValueTextBlock")).Text);

                // The slider's middle is half the 50 km it reaches.
                PageNavigationTests.Tap(page.UIManager.FindControl("VisibilitySlider"));
                Assert.Equal(25000, weather.Visibility);

                PageNavigationTests.Tap(page.UIManager.FindControl("ATISDataButton"));
                var atis = Assert.IsType<AtisPage>(container.CurrentPage);
                Assert.Contains("Visibility 15.5 mi", ((TextBlock)atis.Control).Text);
                container.GoBack();
                container.GoBack();
                weather.Visibility = visibility;
            });
        }
    }
}
