namespace Alvatec.InfiniteRunway
{
    using System.Collections.Generic;
    /// <summary>
    /// Single shared registry of flight strip controls for the whole app.
    /// </summary>
    public static class FlightProgressStripControlsManager
    {
        /// <summary>
        /// Static and shared by every screen, so strips must be removed on teardown or they outlive
        /// their screen.
        /// </summary>
        private static List<ATCFlightProgressStripControl> controls = new List<ATCFlightProgressStripControl>();

        public static List<ATCFlightProgressStripControl> Controls
        {
            set
            {
            }
        }
        public static void RemoveAll()
        {

        }

        public static void AddFlightProgressStripControl(ATCFlightProgressStripControl stripControl)
        {

        }

        public static void RemoveFlightProgressStripControl(ATCFlightProgressStripControl stripControl)
        {

        }
    }
}
