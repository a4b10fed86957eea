using System;

using Alvatec.InfiniteRunway.ATC.Logging;

namespace Alvatec.InfiniteRunway.ATC
{
    public class DisconnectionEventArgs : EventArgs
    {
        /// <summary>
        /// The getter is private, so handlers outside this class can set Reason but cannot read it
        /// back.
        /// </summary>
        public ConnectionClosedReason Reason { set; private get; }
    }

    public class ATCMessageSentEventArgs : EventArgs
    {
        public MessageBase Message { set; private get; }
        public WorldEntity Emitter { set; private get; }
        public WorldEntity Receiver { set; private get; }
    }
}

namespace Alvatec.InfiniteRunway.ATC.Logging
{
    /// <summary>
    /// Entry and Level are write-only to other classes; only this class can read them.
    /// </summary>
    public class LogEntryEventArgs : EventArgs
    {
        public string Entry { set; private get; }
        public Log.eLogLevel Level { set; private get; }
    }
}
