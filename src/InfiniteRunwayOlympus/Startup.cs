/*
 * One RunwayManager per process, made when the type is initialised and never replaced.
 */
namespace InfiniteRunwayOlympus
{
    public static class Startup
    {
        public static RunwayManager RunwayManager { get; } = new RunwayManager();
    }
}
