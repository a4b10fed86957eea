/*
 * Event arguments for a replay time reset, carrying the new time and the aircraft state and entity
 * info update lists. Only code in this assembly sets them.
 */
using System;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
	public class ReplayTimeResetEventArgs: EventArgs
	{
		public AircraftStateUpdateList AircraftStateUpdateList { get; internal set; }
		public EntityInfoUpdateList EntityInfoUpdateList { get; internal set; }
		public DateTime NewTime { get; internal set; }

		public ReplayTimeResetEventArgs() { }
	}
}
