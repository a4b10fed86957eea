namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A value going from one number to another over a time in seconds, as a fade's opacities.
    /// </summary>
    public struct FloatRange
    {
        public float From;
        public float To;
        public float Duration;

        public FloatRange(float from, float to, float duration)
        {
            From = from;
            To = to;
            Duration = duration;
        }
    }
}
