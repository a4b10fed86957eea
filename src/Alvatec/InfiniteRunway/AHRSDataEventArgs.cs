/*
 * Carries one parsed AHRSState to AHRSDataReceived handlers.
 */
using System;

namespace Alvatec.InfiniteRunway
{
	public class AHRSDataEventArgs : EventArgs
	{
		public AHRSDataEventArgs(AHRSState state)
		{
			this.State = state;
		}

		public AHRSState State { get; set; }
	}
}
