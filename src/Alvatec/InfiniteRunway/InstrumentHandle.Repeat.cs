/*
 * Typed handle whose only name is Invalid = -1; any other integer can still be cast to it.
 */
namespace Alvatec.InfiniteRunway {
	public enum InstrumentHandle {
        Invalid=-1
    }
}
