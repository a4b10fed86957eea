using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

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

        /// <summary>
        /// Sends the logbook's flights to the online logbook; they stay in the settings whether it
        /// can be reached or not.
        /// </summary>
        public static async void UploadEntries()
        {
            try
            {
                await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/UploadLogbook", JsonConvert.SerializeObject(ApplicationSettings.Instance.Statistics.LogbookEntries));
            }
            catch (HttpRequestException)
            {
            }
        }
    }
}
