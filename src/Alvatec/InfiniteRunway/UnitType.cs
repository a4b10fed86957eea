namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Whether a grid column's size is in pixels or a share of the free width.
    /// </summary>
    public enum UnitType
    {
        Pixel,
        Percent
    }
}
