using System.Collections.Generic;

namespace InfiniteRunwayOlympus
{
    /// <summary>
    /// The add-on runways the player has, by airport and designator.
    /// </summary>
    public class RunwayManager
    {
        public List<UserRunway> UserRunways { get; } = new List<UserRunway>();

        /// <summary>
        /// Scales the runway numbers drawn over the runway ends.
        /// </summary>
        public static float RunwayNumberDisplayScale { get; set; } = 1.0f;
    }
}
