/*
 * Event data that hands one settable string, Entry, to event handlers.
 */
using System;
using Newtonsoft.Json;

namespace Alvatec.Framework
{
	public class LogEntryEventArgs : EventArgs
	{
		public string Entry { get; set; }
	}
}
