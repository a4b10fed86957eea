/*
 * Holds an aircraft's estimated range time, fuel state and total flight time as settable values.
 */
using System;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    public class UserAircraftState
    {
        public TimeSpan EstimatedRangeTime { get; set; }

        public FuelState FuelState { get; set; }

        public int TotalFlightTime { get; set; }
    }
}
