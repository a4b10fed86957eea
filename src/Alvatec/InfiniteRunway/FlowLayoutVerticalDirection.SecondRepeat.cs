/*
 * Vertical flow direction; Down is 0 and the default, and Up is 1.
 */
namespace Alvatec.InfiniteRunway {
	public enum FlowLayoutVerticalDirection {
		Down, Up
	}
}
