using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The aircraft around the player's, each as its named values as the traffic source gives them
    /// ("heading", "altitude" in feet, "relative-position", "relative-position2",
    /// "relative-vertical-speed"), nearest first.
    /// </summary>
    public class AircraftTraffic
    {
        public List<Dictionary<string, double>> Traffic { get; } = new List<Dictionary<string, double>>();
    }
}
