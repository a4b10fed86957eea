namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines types of missions</summary>
    public enum MissionType
    {
        /// <summary>Unknown mission</summary>
        Unknown,

        /// <summary>Flight lesson</summary>
        FlightLesson,
        
        /// <summary>Mission</summary>
        Mission
    }
}
