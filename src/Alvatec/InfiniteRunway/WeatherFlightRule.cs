/*
 * Weather flight rule categories. Unknown is 0 and the default.
 */
namespace Alvatec.InfiniteRunway
{
    public enum WeatherFlightRule
    {
        Unknown,
        VFR,
        MVFR,
        IFR,
    }
}
