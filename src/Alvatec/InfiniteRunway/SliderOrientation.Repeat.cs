/*
 * Horizontal is 0, so an unset orientation defaults to Horizontal.
 */
namespace Alvatec.InfiniteRunway
{
    /// <summary>Slider direction orientation</summary>
    public enum SliderOrientation
    {
        Horizontal,
        Vertical
    }
}
