/*
 * Horizontal flow direction; Left is 0 and the default.
 */
namespace Alvatec.InfiniteRunway {
	public enum FlowLayoutHorizontalDirection {
		Left, Right
	}
}
