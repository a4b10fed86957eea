using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The device's motion sensors steer from a cursor origin; the desktop has no sensors, so only
    /// the origin is kept.
    /// </summary>
    public class MotionHelper
    {
        public Vector2 CursorOrigin { get; private set; }

        public void SetCursorOrigin(Vector2 origin)
        {
            CursorOrigin = origin;
        }
    }
}
