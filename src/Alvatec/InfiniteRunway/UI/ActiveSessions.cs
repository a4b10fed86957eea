namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// The live sessions the job board lists, each with its airports, flights and open positions.
    /// </summary>
    public class ActiveSessions
    {
        public ActiveSession[] Sessions { get; set; }
    }

    public class ActiveSession
    {
        public string Id { get; set; }
        public long InProgressFlights { get; set; }
        public string CreatedByUser { get; set; }
        public string Airports { get; set; }
        public Coordinate Location { get; set; }
        public bool GroundPos { get; set; }
        public bool TowerPos { get; set; }
        public bool ApproachPos { get; set; }
        public bool DeparturePos { get; set; }
        public bool CenterPos { get; set; }
        public int AtisAvailable { get; set; }
    }

    /// <summary>
    /// A facility's type as the service numbers it (its controller position).
    /// </summary>
    public static class FacilityType
    {
        public const int Center = (int)ATC.ATCEntityType.Center;
    }
}
