/*
 * Event data carrying a new time plus aircraft-state and entity-info update lists, which only code
 * inside this assembly can set.
 */
using Alvatec.InfiniteRunway.ATC;
using System;

namespace Alvatec.InfiniteRunway
{
	public class ReplayTimeResetEventArgs : EventArgs
	{
		public DateTime NewTime { get; internal set; }
		public AircraftStateUpdateList AircraftStateUpdateList { get; internal set; }
		public EntityInfoUpdateList EntityInfoUpdateList { get; internal set; }
	}
}
