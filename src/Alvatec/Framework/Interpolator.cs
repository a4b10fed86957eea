using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// Base of the timed Vector3 interpolators: Start(duration) runs from valueFrom to valueTo over
    /// duration milliseconds of TimeUtils.CurrentTicks.
    /// </summary>
    public class Interpolator
    {
        protected Vector3 valueFrom;
        protected Vector3 valueTo;
        protected int startTime;
        protected int endTime;
        protected int duration;

        public void Start(int duration)
        {
            this.duration = duration;
            this.startTime = Alvatec.InfiniteRunway.TimeUtils.CurrentTicks;
            this.endTime = this.startTime + duration;
        }

        public bool IsComplete()
        {
            return Alvatec.InfiniteRunway.TimeUtils.CurrentTicks >= this.endTime;
        }

        /// <summary>
        /// Linear: halfway through the duration gives the midpoint of valueFrom and valueTo.
        /// </summary>
        protected Vector3 NewValue()
        {
            if (IsComplete())
            {
                return this.valueTo;
            }

            return Vector3.Lerp(this.valueFrom, this.valueTo, (float)(Alvatec.InfiniteRunway.TimeUtils.CurrentTicks - this.startTime) / this.duration);
        }
    }
}
