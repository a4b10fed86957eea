/*
 * Ignition switch positions: Off is 0 and the default, then Right, Left, Both (3) and Start (4).
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum IgnitionState
    {
        Off,
        Right,
        Left,
        Both,
        Start,
    }
}
