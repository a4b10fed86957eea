/*
 * Holds a float that moves to each new target over a set duration by driving a FloatInterpolator.
 * Each SetValue restarts the interpolator from the value it shows at that moment, so changing the
 * target mid-transition carries on from the current point instead of jumping back. The implicit
 * float conversion reads the current value.
 */
namespace Alvatec.Framework
{
    public class InterpolatedFloat
    {
        protected FloatInterpolator interpolator = new FloatInterpolator();
        protected float duration = 1.0f;

        public InterpolatedFloat(float duration, float defaultValue)
        {
            this.duration = duration;
            // A zero-duration start from defaultValue to itself makes the value read as
            // defaultValue until the first SetValue.
            this.interpolator.Start(0.0f, defaultValue, defaultValue);
        }

        public InterpolatedFloat(float duration)
        {
            this.duration = duration;
            this.interpolator.Start(0.0f, 0.0f, 0.0f);
        }

        public void SetValue(float newValue)
        {
            this.interpolator.Start(this.duration, this.interpolator.GetValue(), newValue);
        }

        public void SetValue(float newValue, float duration)
        {
            this.duration = duration;
            this.interpolator.Start(this.duration, this.interpolator.GetValue(), newValue);
        }

        public static implicit operator float(InterpolatedFloat value)
        {
            return value.interpolator.GetValue();
        }

        public bool IsComplete()
        {
            return this.interpolator.IsComplete();
        }
    }
}
