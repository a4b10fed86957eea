/*
 * Play states; Record is 0 and so is the default, and Disabled is 2.
 */
namespace Alvatec.InfiniteRunway {
	public enum PlayState {
        Record, Replay, Disabled
    }
}
