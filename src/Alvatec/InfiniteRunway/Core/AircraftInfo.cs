namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// What kind of aircraft a configuration is ("Airline" for an airliner) and, for an airliner,
    /// the fuel it carries (kg).
    /// </summary>
    public class AircraftInfo
    {
        public string Type { get; set; }

        public float? Capacity { get; set; }
    }
}
