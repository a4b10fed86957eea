/*
 * Header placement; Top is 0 and the default, and Bottom is 1.
 */
namespace Alvatec.InfiniteRunway {
	public enum HeaderPosition {
        Top, Bottom
    }
}
