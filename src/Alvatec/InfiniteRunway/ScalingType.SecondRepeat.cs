/*
 * Scaling sources; Inherit is 0 and the default, and Resolution is 2.
 */
namespace Alvatec.InfiniteRunway {
	public enum ScalingType {
		Inherit, Dpi, Resolution
	}
}
