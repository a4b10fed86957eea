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
    }
}
