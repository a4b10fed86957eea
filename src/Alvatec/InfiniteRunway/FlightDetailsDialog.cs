/*
 * A Canvas-based dialog that holds a live map, a flight entry, a text block for the flight's
 * details and a stopwatch for timing data refreshes; its Render and Dispose overrides come from
 * the iOS partial declaration.
 */
using System.Diagnostics;
using Alvatec.Framework;
using RenleLix.DataTypes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    public partial class FlightDetailsDialog : Canvas
    {
        private LiveMapControl liveMap;

        /// <summary>
        /// Despite its name, this holds a single FlightEntry, matching the constructor parameter.
        /// </summary>
        private FlightEntry flightList;

        private TextBlock flightDetailsTextBlock;

        private Stopwatch dataRefreshWatch;

        public FlightDetailsDialog()
        {

        }

        public FlightDetailsDialog(FlightEntry flightList)
        {

        }

        private void RefreshFlightDetails()
        {
        }
    }
}
