using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A controller's strip of one aircraft, and the extended view that sends it messages.
    /// </summary>
    public class ATCFlightProgressStripControl : Grid
    {
        public FlightProgressStrip FlightProgressStrip { get; set; }

        public ATCFlightProgressStripExtendedControl ExtendedView { get; set; }
    }
}
