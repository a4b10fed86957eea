/*
 * Event arguments that carry a received Pong packet or a live statistics response to handlers.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
	public class PongReceivedEventArgs : EventArgs
	{
		public Pong Packet { set; get; }

		public PongReceivedEventArgs() { }
	}

	public class LiveStatisticsReceivedEventArgs : EventArgs
	{
		public LiveStatisticsResponse Packet { set; get; }

		public LiveStatisticsReceivedEventArgs() { }
	}
}
