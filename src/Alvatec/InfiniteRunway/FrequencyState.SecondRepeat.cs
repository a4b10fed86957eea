/*
 * Frequency states; Offline is 0, and Observer, at 3, follows Online.
 */
namespace Alvatec.InfiniteRunway {
	public enum FrequencyState {
		Offline,
		Connecting,
		Online,
		Observer
	}
}
