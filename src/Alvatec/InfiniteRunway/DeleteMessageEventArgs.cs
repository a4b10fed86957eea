/*
 * Event arguments carrying a message's integer ID, given at construction and settable afterwards.
 */
using System;
using ProtoBuf;
using Alvatec.Framework;
using ProtoBuf.Meta;

namespace Alvatec.InfiniteRunway
{
	public class DeleteMessageEventArgs : EventArgs
	{
		public int MessageID { get; set; }

		public DeleteMessageEventArgs(int messageID)
		{
			MessageID = messageID;
		}
	}
}
