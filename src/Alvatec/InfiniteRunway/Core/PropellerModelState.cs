/*
 * Type of IAircraftEngine.PropellerState. Unknown is 0 and the default.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum PropellerModelState
    {
        Unknown,
        HighSpeed,
        LowSpeed,
    }
}
