/*
 * Carries why a connection closed to Disconnected event handlers.
 */
using System;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    public class DisconnectionEventArgs : EventArgs
    {
        public ConnectionClosedReason Reason { get; set; }
    }
}
