namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Switches the simulation's later fixes on (off by default) and holds their parameters.
    /// </summary>
    public static class BugFixes
    {
        public static bool EnableBugFixes { get; set; }

        public static class Fix038Params
        {
            /// <summary>
            /// Height above ground (feet) below which fuel is not dumped.
            /// </summary>
            public static float LowAltitudeThreshold = 100f;
        }
    }
}
