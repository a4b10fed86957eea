/*
 * Four declutter levels; All is 0 and the default, and Three is 3.
 */
namespace Alvatec.InfiniteRunway {
	public enum DeclutterLevel {
		All,
		One,
		Two,
		Three
	}
}
