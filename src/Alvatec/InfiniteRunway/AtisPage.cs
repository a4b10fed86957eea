using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The ATIS of the flight's departure airport as the weather service broadcasts it (the station's
    /// report read out), or word that the station has none. Back returns to the weather page.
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
            var airport = InfiniteRunwayCore.Instance.CurrentSituation.StartLocation?.AirportDefinition;
            if (airport == null)
            {
                atisTextBlock.Text = "No departure airport";
                return;
            }
            atisTextBlock.Text = "Asking for the ATIS of " + airport.ICAO;
            InfiniteRunwayGame.Instance.WeatherManagerService.GetAirportDAtis(airport.ICAO, atis =>
                atisTextBlock.Text = string.IsNullOrEmpty(atis) ? "No ATIS for " + airport.ICAO : atis);
        }
    }
}
