/*
 * Account standing. Unknown is 0 and the default, followed by OK, Suspended and Closed.
 */
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway
{
    public enum UserStatus
    {
        Unknown,
        OK,
        Suspended,
        Closed,
    }
}
