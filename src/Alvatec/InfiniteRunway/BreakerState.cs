/*
 * Two-state switch position; Off is first, so it is the enum's default value.
 */
namespace Alvatec.InfiniteRunway
{
    public enum BreakerState
    {
        Off,
        On
    }
}
