namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines a mouse device's button (not to be confused with UIButtonType)</summary>
    public enum MouseDeviceButton
    {
        /// <summary>
        /// Left is 0, so a default-initialized value means the left button.
        /// </summary>
        Left,
        Middle,
        Right
    }
}
