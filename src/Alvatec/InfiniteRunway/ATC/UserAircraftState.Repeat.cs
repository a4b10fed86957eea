/*
 * Holds the user aircraft's fuel state, flight time and estimated range time through set-only
 * properties. Fuel state starts as Sufficient and flight time starts at zero.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
    public class UserAircraftState
    {
        private FuelState fuelState = FuelState.Sufficient;
        private int actualFlightTime = 0;
        private TimeSpan estimatedRangeTime;

        public TimeSpan EstimatedRangeTime
        {
            set
            {
                estimatedRangeTime = value;
            }
        }

        public FuelState FuelState
        {
            set
            {
                fuelState = value;
            }
        }

        /// <summary>
        /// Writes to the actualFlightTime field. No check stops negative values.
        /// </summary>
        public int TotalFlightTime
        {
            set
            {
                actualFlightTime = value;
            }
        }
    }
}
