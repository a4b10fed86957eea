/*
 * Event argument classes, each carrying one connection event or received packet (welcome,
 * disconnection, text, broadcast, flight strips, server statistics); with only parameterless
 * constructors, values are assigned through property setters after construction.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// Separate from DisconnectionPacketReceivedEventArgs: this one holds a ConnectionClosedReason,
	/// while that one holds a DisconnectionReason plus a text message.
	/// </summary>
	public class DisconnectionEventArgs: EventArgs
	{
		public ConnectionClosedReason Reason { get; set; }

		public DisconnectionEventArgs() { }
	}

	public class WelcomePacketReceivedEventArgs: EventArgs
	{
		public WelcomePacket Packet { set; private get; }

		public WelcomePacketReceivedEventArgs() { }
	}

	public class DisconnectionPacketReceivedEventArgs: EventArgs
	{
		public DisconnectionReason Reason { set; private get; }
		public String Message { set; private get; }

		public DisconnectionPacketReceivedEventArgs() { }
	}

	public class TextMessageReceivedEventArgs: EventArgs
	{
		public TextMessage Packet { set; private get; }

		public TextMessageReceivedEventArgs() { }
	}

	public class SystemBroadcastMessageReceivedEventArgs: EventArgs
	{
		public SystemBroadcastMessage Packet { set; private get; }

		public SystemBroadcastMessageReceivedEventArgs() { }
	}

	public class FlightStripsUpdateReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// The whole array arrives in one event; an empty array is still a valid update.
		/// </summary>
		public ATCFlightStrip[] FlightStrips { set; private get; }

		public FlightStripsUpdateReceivedEventArgs() { }
	}

	public class ServerStatisticsReceivedEventArgs : EventArgs
	{
		/// <summary>
		/// Per-entity figures and server-wide totals arrive together in one event.
		/// </summary>
		public EntityStats[] EntityStats { set; private get; }
		public ServerStats ServerStats { set; private get; }

		public ServerStatisticsReceivedEventArgs() { }
	}
}
