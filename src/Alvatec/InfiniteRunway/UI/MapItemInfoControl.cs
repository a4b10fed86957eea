namespace Alvatec.InfiniteRunway.UI
{
    /// <summary>
    /// The panel that tells about a map item: the map and the location page hold one.
    /// </summary>
    public class MapItemInfoControl : Grid
    {
    }

    /// <summary>
    /// The list of the items a tap on the map found, to pick one from.
    /// </summary>
    public class MapItemSelectorControl : Grid
    {
    }
}
