/*
 * Sets a Vector3 start and end and hands a duration to the Interpolator base, which produces the
 * current value through NewValue. Int durations pass straight to Start, while float durations are
 * multiplied by 1000 and truncated first. Restart reuses the same object for a new run.
 */
using System.Linq;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    public class VectorInterpolator : Interpolator
    {
        public VectorInterpolator(int duration, Microsoft.Xna.Framework.Vector3 from, Microsoft.Xna.Framework.Vector3 to)
        {
            this.valueTo = to;
            this.valueFrom = from;
         
            this.Start(duration);
        }

        /// <summary>
        /// Float overload: 0.25 becomes a duration of 250 after scaling and truncation.
        /// </summary>
        public VectorInterpolator(float duration, Microsoft.Xna.Framework.Vector3 from, Microsoft.Xna.Framework.Vector3 to)
        {
            this.valueTo = to;
            this.valueFrom = from;
         
            this.Start((int)(duration * 1000.0f));
        }

        public void Restart(int duration, Vector3 from, Vector3 to)
        {
            this.valueTo = to;
            this.valueFrom = from;
         
            this.Start(duration);
        }

        /// <summary>
        /// The float duration is scaled and truncated as in the float constructor, so 1.5 becomes
        /// 1500.
        /// </summary>
        public void Restart(float duration, Vector3 from, Vector3 to)
        {
            this.valueTo = to;
            this.valueFrom = from;

            this.Start((int)(duration * 1000.0f));
        }

        public Vector3 GetValue()
        {
            return this.NewValue();
        }
    }
}
