/*
 * Bit flags for a networked aircraft's flight state. Unknown is zero, so HasFlag(Unknown) is
 * always true.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
    [Flags]
    public enum NetworkedAircraftFlightState
    {
        Unknown = 0,
        Ground = 1,
        Airborne = 2
    }
}
