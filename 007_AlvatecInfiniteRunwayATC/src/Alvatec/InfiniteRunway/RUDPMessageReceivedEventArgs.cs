using System;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
	public class RUDPMessageReceivedEventArgs: EventArgs
	{
		/// <summary>
		/// Set-only from outside: a handler cannot read these back, only the raising code fills
		/// them.
		/// </summary>
		public RUDPClientBase Client { set; private get; }
		public PacketBase Message { set; private get; }
		public int DataSize { get; internal set; }

		public RUDPMessageReceivedEventArgs() { }
	}
}
