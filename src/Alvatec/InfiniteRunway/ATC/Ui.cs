using System;

using Alvatec.InfiniteRunway.ATC.Logging;

namespace Alvatec.InfiniteRunway.ATC
{
    public class DisconnectionEventArgs : EventArgs
    {
        /// <summary>
        /// Handlers outside this class can set Reason and read it back.
        /// </summary>
        public ConnectionClosedReason Reason { get; set; }
    }

    public class ATCMessageSentEventArgs : EventArgs
    {
        public MessageBase Message { get; set; }
        public WorldEntity Emitter { get; set; }
        public WorldEntity Receiver { get; set; }
    }
}

namespace Alvatec.InfiniteRunway.ATC.Logging
{
    /// <summary>
    /// Entry and Level can be written and read by other classes.
    /// </summary>
    public class LogEntryEventArgs : EventArgs
    {
        public string Entry { get; set; }
        public Log.eLogLevel Level { get; set; }
    }
}
