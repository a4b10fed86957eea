/*
 * User states; Unknown is 0, OK is 1 and Closed is 3.
 */
namespace Alvatec.InfiniteRunway {
	public enum UserStatus {
        Unknown, OK, Suspended, Closed
    }
}
