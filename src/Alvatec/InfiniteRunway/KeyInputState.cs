namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Whether a key went down or up this frame.
    /// </summary>
    public enum KeyInputState
    {
        Pressed,
        Released
    }
}
