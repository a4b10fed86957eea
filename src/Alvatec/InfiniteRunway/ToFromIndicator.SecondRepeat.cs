/*
 * Indicator states; Undefined is 0, To is 1 and From is 2.
 */
namespace Alvatec.InfiniteRunway {
	public enum ToFromIndicator {
		Undefined, To, From
	}
}
