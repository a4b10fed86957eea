namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A finger's state in one frame as the UI reads it.
    /// </summary>
    public enum TouchInputState
    {
        Pressed,
        Moved,
        Released,
        Cancelled,
        Hovering
    }
}
