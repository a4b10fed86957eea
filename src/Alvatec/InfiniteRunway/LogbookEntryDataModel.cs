/*
 * Holds one logbook row as ready-made display strings: dates as yyyy/MM/dd and hours with one
 * decimal. It also keeps a Cloud.LogbookEntry that ToLogbookEntry hands back. The row is filled
 * either by assigning Entry or by the constructor that takes an online logbook entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class LogbookEntryDataModel
    {
        private Cloud.LogbookEntry entry;
        private List<Cloud.LogbookViolation> violations;

        /// <summary>
        /// A flight of the player's own logbook: its date, airports and hours.
        /// </summary>
        public Cloud.LogbookEntry Entry
        {
            // Sets only the date, the airports and the hours. Airplane, Notes, the violation list
            // and both counts keep their previous values.
            set
            {
                entry = value;
                Date = value.Date.ToString("yyyy/MM/dd");
                From = value.OriginAirport;
                To = value.DestinationAirport;
                // "0.0" keeps one decimal, e.g. 2 gives "2.0" and 12.34 gives "12.3".
                DayTime = value.DayTime.ToString("0.0");
                NightTime = value.NightTime.ToString("0.0");
                TotalTime = value.TotalTime.ToString("0.0");
            }
        }
        public string Date { get; private set; }
        public string Airplane { get; private set; }
        public string From { get; private set; }
        public string To { get; private set; }

        public string DayTime { get; private set; }
        public string NightTime { get; private set; }
        public string TotalTime { get; private set; }

        public int ViolationsCount { get; private set; }

        public int ATCReportsCount { get; private set; }

        public List<Cloud.LogbookViolation> Violations { get { return violations; } set { violations = value; } }
        public string Notes {get; private set; }

        /// <summary>
        /// Everything stays null until Entry is set, so ToLogbookEntry returns null before that.
        /// </summary>
        public LogbookEntryDataModel()
        {
        }

        /// <summary>
        /// A row of the online logbook: the flight's date, aircraft (its name where the catalogue holds
        /// it, else the flight's callsign), airports and hours; rule violations (level 1) and
        /// controllers' reports counted apart.
        /// </summary>
        public LogbookEntryDataModel(Cloud.OnlineLogbookEntry item)
        {
            Date = item.Created.ToString("yyyy/MM/dd");
            Airplane = AircraftManager.GetAircraftByID(item.AircraftId)?.Name ?? item.Callsign;
            From = item.OriginAirport;
            To = item.DestinationAirport;
            DayTime = item.DayTime.ToString("0.0");
            NightTime = item.NightTime.ToString("0.0");
            TotalTime = item.TotalTime.ToString("0.0");
            // A missing list becomes empty, so the count below always has a list to read.
            violations = item.Violations ?? new List<Cloud.LogbookViolation>();
            // This count comes from the server, not from the list length, so it can differ from
            // Violations.Count.
            ViolationsCount = item.ViolationCount;
            ATCReportsCount = violations.Count(v => v.Level != Cloud.ViolationLevel.Level1);
            // Rebuilds a local entry, with Id and UserId converted to strings, so ToLogbookEntry
            // also works for online rows.
            entry = new Cloud.LogbookEntry { Id = item.Id.ToString(), Date = item.Created, AircraftID = item.AircraftId, DayTime = item.DayTime, NightTime = item.NightTime, TotalTime = item.TotalTime, OriginAirport = item.OriginAirport, DestinationAirport = item.DestinationAirport, LandingCount = item.LandingCount, UserID = item.UserId.ToString() };
        }

        public Cloud.LogbookEntry ToLogbookEntry()
        {
            return entry;
        }
    }
}
