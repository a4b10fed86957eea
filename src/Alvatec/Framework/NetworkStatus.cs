/*
 * Classifies the active connection through Android's connectivity service. Mobile networks count
 * as Cellular, any other active type as Wifi, and no active network as Offline.
 */
using Android.Net;
using System;

namespace Alvatec.Framework
{
    public class NetworkStatus
    {
        public static NetworkStatusInfo GetState()
        {
            try {
                ConnectivityManager manager = (ConnectivityManager)Microsoft.Xna.Framework.Game.Activity.GetSystemService("connectivity");
                NetworkInfo networkInfo = manager.ActiveNetworkInfo;
                if (networkInfo != null) {
                    if (networkInfo.Type == ConnectivityType.Mobile) {
                        return NetworkStatusInfo.Cellular;
                    }
                    return NetworkStatusInfo.Wifi;
                } else {
                    return NetworkStatusInfo.Offline;
                }
            } catch (Exception) {
                // Any failure while querying the service falls back to Wifi, not Offline.
                return NetworkStatusInfo.Wifi;
            }

        }
    }
}
