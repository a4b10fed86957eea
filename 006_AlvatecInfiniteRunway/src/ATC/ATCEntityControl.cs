namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// The panel of one controller position (tower, ground, approach...) that the map is told of.
    /// </summary>
    public class ATCEntityControl : Grid
    {
    }
}
