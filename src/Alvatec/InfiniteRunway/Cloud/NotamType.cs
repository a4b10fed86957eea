/*
 * Kinds of notice: NOTAM is 0 and the default, TFR is 1.
 */
namespace Alvatec.InfiniteRunway.Cloud
{
    public enum NotamType
    {
        NOTAM,
        TFR,
    }
}
