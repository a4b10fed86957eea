/*
 * States of a weather report: Unknown, which is 0 and the default, then Downloading, Unavailable
 * and Available.
 */
namespace Alvatec.InfiniteRunway
{
    public enum WeatherReportStatus
    {
        Unknown,
        Downloading,
        Unavailable,
        Available,
    }
}
