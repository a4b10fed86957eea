namespace Alvatec.InfiniteRunway
{
    public static class Shaders
    {
        /// <summary>
        /// Seconds since the game started, for animated effects.
        /// </summary>
        public static float TotalTime;
    }
}
