/*
 * Implicit values FullMap 0, MapAndFPL 1, FlightPlan 2; default is FullMap.
 */
namespace Alvatec.InfiniteRunway
{
    public enum PageMode
    {
        FullMap, 
        MapAndFPL,
        FlightPlan,
    }
}
