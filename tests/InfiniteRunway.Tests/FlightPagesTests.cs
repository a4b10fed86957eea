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
