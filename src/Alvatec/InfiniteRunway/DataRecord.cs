/*
 * Record holding one total duration, counted in milliseconds.
 */
namespace Alvatec.InfiniteRunway
{
    public class DataRecord
    {
        public long TotalDurationMilliseconds { get; set; }
    }
}
