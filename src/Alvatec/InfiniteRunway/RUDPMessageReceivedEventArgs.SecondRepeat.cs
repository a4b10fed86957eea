using System;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
	public class RUDPMessageReceivedEventArgs: EventArgs
	{
		/// <summary>
		/// Filled by the raising code and read by the handlers of the event.
		/// </summary>
		public RUDPClientBase Client { get; set; }
		public PacketBase Message { get; set; }
		public int DataSize { get; internal set; }

		public RUDPMessageReceivedEventArgs() { }
	}
}
