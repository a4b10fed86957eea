/*
 * Event arguments carrying the flight plans received in an update.
 */
using System;
namespace Alvatec.InfiniteRunway.ATC
{
    public class FlightPlanUpdateReceivedEventArgs : EventArgs
    {
        public FlightPlanInfo[] FlightPlans { get; set; }
    }
}
