/*
 * A display model for one logbook entry: it takes a LogBookEntry through a write-only property and
 * exposes get-only text for date, aircraft, route, day, night and total time and notes, plus
 * violation and ATC report counts.
 */
using Alvatec.Framework;
using RenleLix.DataTypes;

namespace Alvatec.InfiniteRunway
{
    public class LogbookEntryDataModel
    {
        private LogBookEntry entry;

        public LogBookEntry Entry
        {
            set { entry = value; }
        }

        public string Date { get; }

        public string Airplane { get; }

        public string From { get; }

        public string To { get; }

        public string DayTime { get; }

        public string NightTime { get; }

        public string TotalTime { get; }

        public int ViolationsCount { get; }

        public int ATCReportsCount { get; }

        public string Notes { get; }
    }
}
