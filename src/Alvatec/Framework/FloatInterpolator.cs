using System;

namespace Alvatec.Framework
{
    /// <summary>
    /// A value that follows its target smoothly: each update closes Rate x dt of the remaining gap
    /// (a first-order lag with time constant 1/Rate seconds).
    /// </summary>
    public class FloatInterpolator
    {
        float value;

        public float Target { get; set; }

        /// <summary>
        /// Per second; 10 settles within about half a second.
        /// </summary>
        public float Rate { get; set; } = 10f;

        /// <summary>
        /// Advances by dt seconds and returns the new value.
        /// </summary>
        public float Update(double dt)
        {
            value += (Target - value) * (float)Math.Min(1.0, dt * Rate);
            return value;
        }

        /// <summary>
        /// Jumps to the value and makes it the target.
        /// </summary>
        public void SetImmediate(float v)
        {
            value = Target = v;
        }

        float from;
        int startTime;
        int duration;

        /// <summary>
        /// A timed transition from one value to another over duration seconds, read by GetValue.
        /// </summary>
        public void Start(float duration, float from, float to)
        {
            this.from = value = from;
            Target = to;
            this.duration = (int)(duration * 1000.0f);
            startTime = Environment.TickCount;
        }

        /// <summary>
        /// Linear in time: halfway through the duration gives the midpoint.
        /// </summary>
        public float GetValue()
        {
            return IsComplete() ? Target : from + (Target - from) * (Environment.TickCount - startTime) / duration;
        }

        public bool IsComplete()
        {
            return Environment.TickCount - startTime >= duration;
        }
    }
}
