using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Pages the cockpit multi-function display can switch between. With no explicit values,
    /// FlightPlan is 0 and WayPointInfo is 1, so default(MFDPage) is FlightPlan.
    /// </summary>
    public enum MFDPage {
        FlightPlan, // Display Flight Plan
        WayPointInfo // Display Current Waypoint Info
    }
}
