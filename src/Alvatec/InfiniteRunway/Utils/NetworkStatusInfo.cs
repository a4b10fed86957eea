/*
 * Network connection states: offline, Wi-Fi or cellular.
 */
namespace Alvatec.InfiniteRunway.Utils
{
    public enum NetworkStatusInfo
    {
        Offline,            // Offline
        Wifi,               // Wi-fi
        Cellular            // Cellular
    }
}
