namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// An arrival as the incoming flights board lists it: the airport it flies to.
    /// </summary>
    public partial class WorldFlightArrival
    {
        public string ICAO { get; set; }
    }
}

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A facility as the job board names it: its identifier and its frequency's text.
    /// </summary>
    public partial class ActiveATCFacility
    {
        public string Identifier => Name ?? "";

        public string Frequency { get; set; }
    }

    /// <summary>
    /// A row of the incoming flights board.
    /// </summary>
    public partial class FlightPlanEntry
    {
        public string CallSign { get { return Callsign; } set { Callsign = value; } }
        public string DestinationAirport { get { return To; } set { To = value; } }
        public string Airline { get; set; }
        public string TailNumber { get; set; }
        public string Time { get; set; }
    }
}
