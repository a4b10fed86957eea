/*
 * Two settable strings, Airport and Designator, with no checks on their values.
 */
namespace InfiniteRunwayOlympus
{
    public class UserRunway
    {
        public string Airport { get; set; }

        public string Designator { get; set; }
    }
}
