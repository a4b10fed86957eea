/*
 * Hold turn direction; Left is 0, the value of an unset field.
 */
namespace Alvatec.InfiniteRunway {
	public enum HoldTurnDirection {
		Left, Right
	}
}
