using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// The signed-in user's online logbook, a page at a time, from the cloud server's API.
    /// </summary>
    public static class LogbookEntryToolbox
    {
        public static async Task<PaginatedList<List<OnlineLogbookEntry>>> GetLogbookEntriesAsync(int page)
        {
            var userId = InfiniteRunwayGame.Instance?.AuthManager?.Status.User?.Id;
            string response = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/GetLogbook", JsonConvert.SerializeObject(new { userId, page }));
            return JsonConvert.DeserializeObject<PaginatedList<List<OnlineLogbookEntry>>>(response);
        }
    }
}
