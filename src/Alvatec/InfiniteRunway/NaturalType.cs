/*
 * Kinds of natural land cover and terrain surface, from coastline to mud.
 */
namespace Alvatec.InfiniteRunway
{
    public enum NaturalType
    {
        Coastline,
        Water,
        Wood,
        Wetland,
        Land,
        Scrub,
        Marsh,
        Beach,
        Cliff,
        Heath,
        Glacier,
        Fell,
        Scree,
        Mud
    }
}
