namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Gestures a control raises from its own timing rather than from a finger's state.
    /// </summary>
    public enum TouchAction { LongPress }
}
