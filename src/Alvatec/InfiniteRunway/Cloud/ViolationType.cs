using System.ComponentModel;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// The kinds of violation the logbook's entries carry as their raw Type.
    /// </summary>
    public enum ViolationType
    {
        [Description("Overspeed (In Flight)")] OverspeedInFlight,
        [Description("Overspeed (Ground)")] OverspeedGround,
        [Description("Airspace Violation")] Airspace,
        [Description("Aerobatics Violation")] Aerobatics,
        [Description("Runway Idle")] RunwayIdle,
        [Description("Airport Class Violation")] AirportClass,
    }
}
