/*
 * A connection that serializes each written object with the base helper and appends the text to
 * the base connection.
 */
using System;

namespace Alvatec.InfiniteRunway
{
	public class LocalConsoleConnection : APIConnection_Old
	{
		public event EventHandler ResponseReceived;

		public override void WriteObject<T>(T state)
		{
			base.Connection.Append(APIConnection_Old.Serialized(state));
		}

		public LocalConsoleConnection()
		{
		}
	}
}
