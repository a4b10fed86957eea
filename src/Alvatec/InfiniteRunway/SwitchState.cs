/*
 * A two-valued switch position; Off is the default value 0.
 */
namespace Alvatec.InfiniteRunway
{
    public enum SwitchState
    {
        Off,
        On
    }
}
