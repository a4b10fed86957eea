using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The flight analyzer of a flight under air traffic control: the violations reported so far
    /// against the most the flight may have.
    /// </summary>
    public class ATCFlightAnalyzer : FlightAnalyzer
    {
        public int ViolationsReported { get; set; }

        public int MaxViolations { get; set; } = 3;

        public ATCFlightAnalyzer(AircraftBase aircraft) : base(aircraft)
        {
        }
    }
}
