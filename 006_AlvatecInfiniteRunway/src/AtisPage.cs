using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The ATIS data of the weather the flight has, in the order a broadcast reads it: wind,
    /// visibility, temperature and dew point. Back returns to the weather page.
    /// </summary>
    public class AtisPage : PageBase
    {
        private readonly TextBlock atisTextBlock = new TextBlock();

        public AtisPage()
        {
            Orientation = Orientation.Vertical;
            Control = atisTextBlock;
            var backButton = new Button { Text = "Back" };
            backButton.ButtonClicked += (s, e) => OnBackClicked();
            Footer.Control = backButton;
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            var weather = InfiniteRunwayCore.Instance.CurrentSituation.Weather;
            atisTextBlock.Text = string.Format("Wind {0:000} at {1:0} kt\nVisibility {2:0.#} mi\nTemperature {3:0}, dew point {4:0}",
                weather.WindDirection, FlightSimUtils.ConvertMetersPerSecToKnots(weather.WindVelocity),
                weather.Visibility / Distance.MeterPerStatuteMile, weather.Temperature, weather.DewPoint);
        }
    }
}
