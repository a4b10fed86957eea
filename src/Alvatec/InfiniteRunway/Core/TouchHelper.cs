using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// cancel drops the gestures not read yet, so a touch that led to a page change does not act again.
    /// </summary>
    public class TouchHelper
    {
        public void cancel()
        {
            while (TouchPanel.IsGestureAvailable)
                TouchPanel.ReadGesture();
        }
    }
}
