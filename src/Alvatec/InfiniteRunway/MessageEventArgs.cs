using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A message raised for the HUD's warning panel: its text, how severe it is, and how long it
    /// stays from the time it is shown (TimeSpan.MaxValue keeps it until it is removed by ID).
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public int MessageID { get; set; }

        public string Message { get; set; }

        public MessageType Severity { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.MaxValue;

        public DateTime StartTime { get; set; }
    }
}
