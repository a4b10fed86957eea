/*
 * Connection states in progress order, with Offline = 0 as the default.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum ConnectionState
    {
        Offline,
        Connecting,
        Online,
    }
}
