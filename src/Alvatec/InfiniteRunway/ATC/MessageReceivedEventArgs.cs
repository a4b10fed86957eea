/*
 * Event arguments for received and sent ATC messages, each pairing a MessageBase with its emitting
 * and receiving world entities. The two classes match in shape but are distinct types.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
	public class ATCMessageReceivedEventArgs: EventArgs
	{
		public MessageBase Message { get; set; }
		public WorldEntity Emitter { get; set; }
		public WorldEntity Receiver { get; set; }

		public ATCMessageReceivedEventArgs() { }
	}

	public class ATCMessageSentEventArgs: EventArgs
	{
		public MessageBase Message { get; set; }
		public WorldEntity Emitter { get; set; }
		public WorldEntity Receiver { get; set; }

		public ATCMessageSentEventArgs() { }
	}
}
