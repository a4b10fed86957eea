/*
 * Carries the outcome of one rated flight and formats some of its values as display strings;
 * FlightID is marked unique and indexed for SQLite storage.
 */
using SQLite;
using System;

namespace Alvatec.InfiniteRunway
{
    public class FlightRatingResults
    {

        

        public float Rating { get; set; }
        public float Percentage { get; set; }

        public int ViolationCount { get; set; }

        public float PenaltyRatio { get; set; }
        public float BonusRatio { get; set; }

        public int LandingCount { get; set; }

        public TimeSpan FlightTime { get; set; }


        public string FlightTimeString
        {
            get
            {
                // Uses TotalHours rather than Hours, so days roll into hours: 26h 5m gives
                // "26h05mn", and 2h 5m gives "2h05mn".
                return String.Format("{0}h{1:#00}mn", Math.Floor(FlightTime.TotalHours), Math.Floor((double)FlightTime.Minutes));
            }
        }

        public string PenaltyPercentageString
        {
            // Shows the share left after the penalty: a PenaltyRatio of 0.25 gives "75%".
            get { return String.Format("{0}%", Math.Round((1 - this.PenaltyRatio) * 100f)); }

        }

        public string ReputationString
        {
            get
            {
                // The "n0" format rounds to a whole number with group separators, so 12345.6 shows
                // as "12,346" in an English culture.
                return String.Format("{0:n0}", Rating);
            }
        }

        [Unique, Indexed]
        public Guid FlightID { get; set; }

        public string UserData { get; set; }
    }
}
