/*
 * Page layouts; FullMap is 0 and the default, and FlightPlan is 2.
 */
namespace Alvatec.InfiniteRunway {
	public enum PageMode {
        FullMap, MapAndFPL, FlightPlan
    }
}
