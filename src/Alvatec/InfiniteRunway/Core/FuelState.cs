/*
 * Fuel status levels. Unknown is 0 and the default, followed by Normal, Minimum and Emergency.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public enum FuelState
    {
        Unknown,
        Normal,
        Minimum,
        Emergency,
    }
}
