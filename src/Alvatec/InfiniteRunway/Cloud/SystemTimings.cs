namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// Holds an array of SystemTimingItem entries, which is null until Items is assigned.
    /// </summary>
    public class SystemTimings
    {
        public SystemTimingItem[] Items { get; set; }
    }
}
