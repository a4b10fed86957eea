/*
 * Carries one log entry's text and level to log event handlers.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC.Logging
{
    public class LogEntryEventArgs: EventArgs
	{
		public String Entry { get; set; }
		public Log.eLogLevel Level { get; set; }

		public LogEntryEventArgs() { }
	}
}
