using System;

namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>States for a networked plane</summary>
	[Flags]
	public enum NetworkedAircraftFlightState
	{
        /// <summary>Unknown state</summary>
        Unknown = 0,

        /// <summary>On the ground</summary>
        Ground = 1 << 0,

        /// <summary>In the air</summary>
        Airborne = 1 << 1,

        /// <summary>Flight strip states a controller sees (FlightProgressStrip.Update)</summary>
        InStartup = 1 << 2,
        LinedUpAndReady = 1 << 3,
        InClimb = 1 << 4,
        InDescentOutbound = 1 << 5,
        InDescentInbound = 1 << 6,
        OnDownwindInbound = 1 << 7,
        HoldingPattern = 1 << 8
	}
}
