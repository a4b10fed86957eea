namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// An aircraft as the controller's page shows it: the frequency it is on, its flight rule and
    /// its size class.
    /// </summary>
    public partial class NetworkedAircraft
    {
        public Frequency Frequency { get; set; }

        public WeatherFlightRule FlightRule { get; set; }

        public int Size { get; set; }
    }
}
