using System;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// The job board as the controller's page works it: its jobs, the selection it reports by
    /// action name ("Tune", "Map", "Select"), a tuning pending, the messages it is told of.
    /// </summary>
    public partial class ATCJobBoardControl
    {
        public ATCJobBoard JobBoard { get; set; }

        public event EventHandler SelectionStateChanged;

        public bool IsPending { get; set; }

        public bool AutoTuneFrequency { get; set; }

        public int ErrorCount { get; private set; }

        public void HandleTabPageChanged(int errorCount)
        {
            ErrorCount = errorCount;
        }

        public void HandleMessage(MessageBase message, NetworkedAircraft aircraft, ATCEntityJob job, ATCIncomingFlightsControl incomingFlights)
        {
            if (job != null && aircraft != null)
                SelectedItem = aircraft;
        }
    }

    /// <summary>
    /// The incoming flights of the selected position's tab, and the mistakes counted on all tabs.
    /// </summary>
    public partial class ATCIncomingFlightsControl
    {
        public ATCEntityControlBase SelectedEntityControl { get; set; }

        public int ErrorCount { get; set; }
    }
}
