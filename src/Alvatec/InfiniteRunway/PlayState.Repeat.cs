/*
 * Record is 0, so an unset PlayState reads Record, not Disabled.
 */
namespace Alvatec.InfiniteRunway
{
    public enum PlayState
    {
        Record,
        Replay,
        Disabled,
    }
}
