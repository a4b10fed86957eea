/*
 * Carries a typed waypoint string and whether to append it.
 */
using System;

namespace Alvatec.InfiniteRunway
{
	public class LoadFlightPlanEventArgs : EventArgs
	{
		public string Waypoints
		{
			get;
			set;
		}

		public bool Append
		{
			get;
			set;
		}
	}
}
