using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Raised once a frame after the page's controls are drawn, so a control can draw above them.
    /// </summary>
    public class OverlayRenderEventArgs : EventArgs
    {
    }
}
