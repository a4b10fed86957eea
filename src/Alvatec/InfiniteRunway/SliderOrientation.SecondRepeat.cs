/*
 * Slider axis; Horizontal is 0 and the default, and Vertical is 1.
 */
namespace Alvatec.InfiniteRunway {
	public enum SliderOrientation {
		Horizontal, Vertical
	}
}
