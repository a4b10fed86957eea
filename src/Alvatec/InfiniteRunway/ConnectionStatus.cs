/*
 * Connection states; Offline, at 0, is what an unset field holds.
 */
namespace Alvatec.InfiniteRunway {
	public enum ConnectionStatus {
        Offline, Connecting, Online, Error
    }
}
