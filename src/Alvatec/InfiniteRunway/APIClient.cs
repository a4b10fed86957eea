using System.Threading.Tasks;
using Alvatec.InfiniteRunway.Utils;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The cloud calls of the callsign page, made through ApiCall on one client, APIClient.Client.
    /// </summary>
    public class APIClient : ApiCall
    {
        public static APIClient Client { get; } = new APIClient();

        /// <summary>
        /// The callsigns on offer; waits for the answer.
        /// </summary>
        public CallsignManifest GetCallSignManifest()
        {
            string response = SendWebRequest(ApiServer, "API/GetCallSignManifest", null).Result;
            return JsonConvert.DeserializeObject<CallsignManifest>(response);
        }

        /// <summary>
        /// The voices the ATC can speak in.
        /// </summary>
        public async Task<ATC.VoiceInfo[]> GetAircraftVoices()
        {
            string response = await SendWebRequest(ApiServer, "API/GetAircraftVoices", null);
            return JsonConvert.DeserializeObject<ATC.VoiceInfo[]>(response);
        }

        /// <summary>
        /// The last suffix issued with the callsign, -1 when none was.
        /// </summary>
        public async Task<int> GetLastCallSignSuffix(string callsign)
        {
            string response = await SendWebRequest(ApiServer, "API/GetLastCallSignSuffix", JsonConvert.SerializeObject(new { callsign }));
            return JsonConvert.DeserializeObject<int>(response);
        }
    }
}
