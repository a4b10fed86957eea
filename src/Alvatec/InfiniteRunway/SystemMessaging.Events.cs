/*
 * Declares the static message events and the shared ID counter. DeleteMessage raises
 * MessageDeleted with a null sender, and the static constructor's handler removes that message
 * from the list.
 */
using System;

namespace Alvatec.InfiniteRunway
{
    public static partial class SystemMessaging
	{
		public static event EventHandler<MessageEventArgs> NewMessage;
		public static event EventHandler<DeleteMessageEventArgs> MessageDeleted;

		static int messageID = 0;

		public static void DeleteMessage(int messageID)
		{
			MessageDeleted?.Invoke(null, new DeleteMessageEventArgs(messageID));
		}
	}		
}
