namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Whether the game hides the mouse cursor this frame; InputService.LateUpdate clears it after each frame.
    /// </summary>
    public class MouseHelper
    {
        public bool DiabledCursor { get; set; }
    }
}
