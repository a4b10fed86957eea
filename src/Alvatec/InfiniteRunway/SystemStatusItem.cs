/*
 * Data holder for one subsystem's display name, status and detail text.
 */
namespace Alvatec.InfiniteRunway
{
    public class SystemStatusItem
    {
        public string Name { get; set; }
        public SystemStatus Status { get; set; }
        public string Details { get; set; }
    }
}
