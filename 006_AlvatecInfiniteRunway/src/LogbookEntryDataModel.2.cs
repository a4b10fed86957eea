using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Display strings for one logbook entry, set only from inside this class; Entry and Violations
    /// are write-only inputs.
    /// </summary>
    public class LogbookEntryDataModel
    {
        private LogBookEntry entry;
        private List<Cloud.LogbookViolation> violations;

        /// <summary>
        /// Only stores the entry; none of the display properties are recomputed from it here.
        /// </summary>
        public LogBookEntry Entry { set { entry = value; } }
        public string Date { get; private set; }
        public string Airplane { get; private set; }
        public string From { get; private set; }
        public string To { get; private set; }

        public string DayTime { get; private set; }
        public string NightTime { get; private set; }
        public string TotalTime { get; private set; }

        /// <summary>
        /// Kept separately from the Violations list, which is write-only and can't be counted from
        /// outside.
        /// </summary>
        public int ViolationsCount { get; private set; }

        public int ATCReportsCount { get; private set; }

        public List<Cloud.LogbookViolation> Violations { set { violations = value; } }
        public string Notes {get; private set; }
    }
}
