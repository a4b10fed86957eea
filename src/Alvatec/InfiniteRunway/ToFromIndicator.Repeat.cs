/*
 * Undefined is 0, so an unset indicator reads as Undefined.
 */
namespace Alvatec.InfiniteRunway
{
    public enum ToFromIndicator
    {
        Undefined,
        To,
        From
    }
}
