using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The opened strip of an aircraft: the map links it to the aircraft, and messages to the
    /// aircraft go out through it.
    /// </summary>
    public class ATCFlightProgressStripExtendedControl : Grid
    {
        /// <summary>
        /// The strip open now, or null.
        /// </summary>
        public static ATCFlightProgressStripExtendedControl OpenedExtendedStripControl { get; set; }

        public FlightProgressStrip FlightProgressStrip { get; set; }

        public void SendMessage(MessageBase message)
        {
            ATCManager.Instance.World.SendPacketAsync(message);
        }
    }
}
