/*
 * Event arguments that hand position reports, call sign updates and aircraft state updates to
 * handlers. Each payload property has a public setter and a private getter, so only the class's
 * own code can read it back. PositionReportListEventArgs also records a received time, which only
 * code in this assembly can set.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
	public class PositionReportEventArgs : EventArgs
	{
		public PositionReport Report { set; private get; }

		public PositionReportEventArgs() { }
	}

	public class CallSignUpdateEventArgs : EventArgs
	{
		public CallSignUpdate CallSignUpdate { set; private get; }

		public CallSignUpdateEventArgs() { }
	}

	public class PositionReportListEventArgs : EventArgs
	{
		public PositionReport[] Reports { set; private get; }
		public DateTime ReceivedTime { get; internal set; }

		public PositionReportListEventArgs() { }
	}

	public class AircraftStateUpdateListEventArgs : EventArgs
	{
		public AircraftStateInfo[] StateUpdates { set; private get; }

		public AircraftStateUpdateListEventArgs() { }
	}
}
