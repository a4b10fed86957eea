/*
 * Implicit values: NAV1-NAV4 are 0-3, ADF1-ADF2 are 4-5, GPS 6.
 */
namespace Alvatec.InfiniteRunway
{
    /// <summary>Nav radio source</summary>
    public enum NavSource
    {
        NAV1,
        NAV2,
        NAV3,
        NAV4,
        ADF1,
        ADF2,
        GPS,
    }
}
