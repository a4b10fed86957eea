/*
 * Gauge kinds; VerticalSpeedIndicator is 0 and so is the default.
 */
namespace Alvatec.InfiniteRunway {
	public enum GaugeType {
        VerticalSpeedIndicator,
        AirspeedIndicator,
        FuelIndicator
    }
}
