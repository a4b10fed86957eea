namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines a mouse device button state</summary>
    public enum MouseDeviceButtonState
    {
        /// <summary>
        /// Pressed is 0, not Unchanged, so an unassigned state reads as Pressed.
        /// </summary>
        Pressed,
        Unchanged,
        Released,
    }
}
