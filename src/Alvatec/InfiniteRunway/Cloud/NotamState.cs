/*
 * Publication states of a NOTAM. Unpublished is 0, so it is the default.
 */
namespace Alvatec.InfiniteRunway.Cloud
{
    public enum NotamState
    {
        Unpublished,
        Published,
        Expired,
    }
}
