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
        Airborne = 1 << 1
	}
}
