/*
 * Inherit is 0, so unset values mean Inherit; Dpi 1, Resolution 2.
 */
namespace Alvatec.InfiniteRunway
{
    public enum ScalingType
    {
        Inherit,
        Dpi,
        Resolution
    }
}
