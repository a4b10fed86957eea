/*
 * What a statistics entry counts: flights or missions.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public enum StatsType
    {
        Flights,
        Missions
    }
}
