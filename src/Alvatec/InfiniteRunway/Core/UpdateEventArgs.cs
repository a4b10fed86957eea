/*
 * Event argument types carrying a frame's elapsed time, an executed simulator command, or a
 * received message string.
 */
using System;
using System.Net.Sockets;

namespace Alvatec.InfiniteRunway.Core
{
	public class UpdateEventArgs : EventArgs
	{
		public float DeltaTime { set; get; }

		public UpdateEventArgs(float dt)
		{
			DeltaTime = dt;
		}
	}

	public class CommandExecutedEventArgs : EventArgs
	{
		public SimulatorCommand Command { set; get; }
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public string Message { set; get; }
	}
}
