using System;

namespace Alvatec.InfiniteRunway.ATC.Logging
{
    public class LogEntryEventArgs: EventArgs
	{
		/// <summary>
		/// Level lets listeners filter the entry without parsing its text.
		/// </summary>
		public String Entry { set; private get; }
		public Log.eLogLevel Level { set; private get; }

		public LogEntryEventArgs() { }
	}
}
