/*
 * Orbit camera helper struct that animates a position and altitude from start to end values over a
 * given number of seconds.
 */
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public class OrbitCamera : CameraBase
    {
        /// <summary>
        /// This is a value type, so calling StartAnim or Stop on a copy leaves the stored field
        /// unchanged.
        /// </summary>
        private struct LocationAnimator
        {
            public Vector3D CurrentPosition { get; private set; }
            public double CurrentAltitude { get; private set; }
            public bool Animating { get; private set; }

            public void StartAnim(Vector3D startPosition, double startAltitude, Vector3D endPosition, double endAltitude, double durationSec)
            {
            }

            public void Stop()
            {
            }
        }
    }
}
