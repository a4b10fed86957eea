using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The totals of the player's logbook, kept with the settings' statistics: the landings and
    /// the flight time in hours.
    /// </summary>
    public static class LogbookService
    {
        public static int LandingCount
        {
            get { return ApplicationSettings.Instance.Statistics.LogbookEntries.Sum(entry => entry.LandingCount); }
        }

        public static double TotalTime
        {
            get { return ApplicationSettings.Instance.Statistics.LogbookEntries.Sum(entry => entry.TotalTime); }
        }
    }
}
