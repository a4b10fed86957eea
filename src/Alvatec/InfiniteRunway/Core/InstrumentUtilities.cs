using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Sums the instruments share.
    /// </summary>
    public static class InstrumentUtilities
    {
        /// <summary>
        /// How far (feet) the traffic is above the user aircraft, below it negative; 0 without its altitude.
        /// </summary>
        public static double CalculateTCASRelativeAltitude(TCAS tcas, Dictionary<string, double> traffic)
        {
            double altitude;
            if (!traffic.TryGetValue("altitude", out altitude) || UserAircraft.Instance == null)
                return 0;
            return altitude - UserAircraft.Instance.State.AltitudeMSL;
        }

        public static double RoundTo(double value, double step)
        {
            return Math.Round(value / step) * step;
        }
    }
}
