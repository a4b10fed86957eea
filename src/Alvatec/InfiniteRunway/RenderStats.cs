namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Whether the frame statistics and the performance figures are shown; keys toggle them.
    /// </summary>
    public static class RenderStats
    {
        public static bool ShowStats;
        public static bool ShowPerfStats;
    }
}
