/*
 * Reasons a connection closed: UserDisconnected = 0 and NetworkError = 1.
 */
namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum ConnectionClosedReason
    {
        UserDisconnected,
        NetworkError,
    }
}
