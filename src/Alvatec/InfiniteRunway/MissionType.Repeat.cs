/*
 * Lists the kinds of mission, with Unknown as the zero default value.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public enum MissionType
    {
        Unknown,
        FlightLesson,
        Mission
    }
}
