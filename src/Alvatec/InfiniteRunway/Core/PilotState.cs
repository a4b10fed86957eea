/*
 * Pilot presence: Active, which is 0 and the default, away in flight, or away while parked.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum PilotState
    {
        Active,
        AwayInFlight,
        AwayParked,
    }
}
