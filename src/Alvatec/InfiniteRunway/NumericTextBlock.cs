namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A text block that holds a number, e.g. a callsign's numerical ID.
    /// </summary>
    public class NumericTextBlock : TextBlock
    {
    }
}
