/*
 * A process-wide static registry of ATCFlightProgressStripControl instances, kept in one list that
 * callers can read, replace, add to, remove from or clear.
 */
namespace Alvatec.InfiniteRunway
{
    using System.Collections.Generic;
    public static class FlightProgressStripControlsManager
    {
        private static List<ATCFlightProgressStripControl> controls = new List<ATCFlightProgressStripControl>();

        public static List<ATCFlightProgressStripControl> Controls
        {
            get { return controls; }
            // After the list is replaced, Add, Remove and RemoveAll act on the new list, and the
            // old list object is left as it was.
            set
            {
                controls = value;
            }
        }
        public static void RemoveAll()
        {
            controls.Clear();
        }

        public static void AddFlightProgressStripControl(ATCFlightProgressStripControl stripControl)
        {
            // The same control can be added twice, and Remove then drops only its first
            // occurrence.
            controls.Add(stripControl);
        }

        public static void RemoveFlightProgressStripControl(ATCFlightProgressStripControl stripControl)
        {
            controls.Remove(stripControl);
        }
    }
}
