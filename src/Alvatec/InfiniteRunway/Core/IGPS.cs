/*
 * GPS contract: the next waypoint by coordinate and by name, a nav mode flag, direct-to by ICAO
 * code, and Update(dt).
 */
namespace Alvatec.InfiniteRunway.Core
{
    public interface IGPS
    {
        Coordinate NextWaypoint { get; set; }
        bool NavModeEnabled { get; set; }
        string NextWaypointName { get; set; }

        void SetDirectTo(string ICAOCode);

        void Update(float dt);
    }
}
