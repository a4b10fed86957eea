/*
 * Plain settable holder for the user aircraft's range time, fuel state and total flight time.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
    public class UserAircraftState
    {
        public TimeSpan EstimatedRangeTime { get; set; }
        public FuelState FuelState { get; set; }
        public int TotalFlightTime { get; set; }
    }
}
