/*
 * Holds a Vector3 that eases toward each new target by swapping in a fresh SmoothedInterpolator on
 * every SetValue. Each new interpolator starts from the value the old one shows at that moment, so
 * retargeting mid-move continues from where the vector is. The implicit Vector3 conversion reads
 * the current value, and GetFinalValue reads the target.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    public class InterpolatedVector
    {
        protected SmoothedInterpolator interpolator = new SmoothedInterpolator(0, new Vector3(), new Vector3());
        protected float duration = 1.0f;

        public InterpolatedVector(float duration, Vector3 defaultValue)
        {
            this.duration = duration;
            this.interpolator = new SmoothedInterpolator(0, defaultValue, defaultValue);
        }

        public InterpolatedVector(float duration)
        {
            this.duration = duration;
            this.interpolator = new SmoothedInterpolator(0, new Vector3(), new Vector3());
        }

        public void SetValue(Vector3 newValue)
        {
            // Seconds become whole milliseconds, and the cast truncates: 0.0015 s gives 1 ms.
            this.interpolator = new SmoothedInterpolator((int)(this.duration * 1000f), this.interpolator.GetValue(), newValue);
        }

        public void SetValue(Vector3 newValue, float duration)
        {
            this.duration = duration;
            this.interpolator = new SmoothedInterpolator((int)(this.duration * 1000f), this.interpolator.GetValue(), newValue);
        }

        public static implicit operator Vector3(InterpolatedVector value)
        {
            return value.interpolator.GetValue();
        }

        public Vector3 GetFinalValue()
        {
            return interpolator.GetFinalValue();
        }
    }
}
