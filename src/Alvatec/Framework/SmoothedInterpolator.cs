/*
 * Eases a Vector3 from valueFrom to valueTo over a duration set through the Interpolator base,
 * following a sine curve so the motion starts fast and slows into the target. GetValue computes
 * progress from TimeUtils.CurrentTicks and the base start and end times.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway;

namespace Alvatec.Framework
{
    public class SmoothedInterpolator : Interpolator
    {
        public SmoothedInterpolator()
        {
        }

        public SmoothedInterpolator(int duration, Microsoft.Xna.Framework.Vector3 from, Microsoft.Xna.Framework.Vector3 to)
        {
            this.valueTo = to;
            this.valueFrom = from;

            this.Start(duration);
        }

        /// <summary>
        /// Returns the target no matter how much time has passed.
        /// </summary>
        public Microsoft.Xna.Framework.Vector3 GetFinalValue()
        {
            return this.valueTo;
        }

        protected Microsoft.Xna.Framework.Vector3 Lerp(float dt)
        {
            Microsoft.Xna.Framework.Vector3 result;
            result = new Microsoft.Xna.Framework.Vector3();
            // Progress t maps to cos((1 - t)·π/2), which equals sin(t·π/2): at t = 0.5 the vector
            // is already about 71% of the way there.
            float DT = (float)Math.Cos((1.0f - (dt)) * (MathHelper.PiOver2));
            result = Microsoft.Xna.Framework.Vector3.Lerp(this.valueFrom, this.valueTo, DT);
            return result;
        }

        public Microsoft.Xna.Framework.Vector3 GetValue()
        {
            int currentTime = TimeUtils.CurrentTicks;

            // At or past endTime the exact target is returned instead of a computed point.
            if (currentTime >= this.endTime)
            {
                return this.valueTo;
            }

            // Progress is elapsed ticks divided by duration, both in the units of
            // TimeUtils.CurrentTicks.
            int timeIn = currentTime - this.startTime;
            return this.Lerp((float)timeIn / (float)this.duration);
        }
    }
}
