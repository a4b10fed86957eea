/*
 * Event arguments that carry an array of weather reports to handlers.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
    public class WeatherUpdateReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Null unless the sender assigns it.
        /// </summary>
        public WeatherReport[] WeatherReports { get; set; }
    }
}
