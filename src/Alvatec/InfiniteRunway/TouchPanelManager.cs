using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// This frame's touch events, for code that reads the fingers outside the UI's dispatch.
    /// </summary>
    public static class TouchPanelManager
    {
        public static List<TouchActionEventArgs> Events
        {
            get { return TouchLayer.Instance.ListTouchEvents(); }
        }
    }
}
