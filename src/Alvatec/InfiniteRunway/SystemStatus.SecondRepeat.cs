/*
 * Status levels; Unknown is 0, OK is 1 and Error is 4.
 */
namespace Alvatec.InfiniteRunway {
	public enum SystemStatus {
        Unknown, OK, Connecting, Warning, Error
    }
}
