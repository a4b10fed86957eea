using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Inputs
{
    /// <summary>
    /// The device's motion sensors steer from a cursor origin; the desktop has no sensors, so only
    /// the origin is kept and the attitude stays level.
    /// </summary>
    public class MotionHelper
    {
        public static DeviceMotion Motion { get; } = new DeviceMotion();

        public Vector2 CursorOrigin { get; private set; }

        public void SetCursorOrigin(Vector2 origin)
        {
            CursorOrigin = origin;
        }
    }

    public class DeviceMotion
    {
        public DeviceAttitude AttitudeData { get; } = new DeviceAttitude();
    }

    public class DeviceAttitude
    {
        public float Pitch { get; set; }
        public float Roll { get; set; }
    }
}
