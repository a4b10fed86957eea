/*
 * Popout side; Left is 0 and the default, and Right is 1.
 */
namespace Alvatec.InfiniteRunway {
	public enum PopoutAlignment {
        Left, Right
    }
}
