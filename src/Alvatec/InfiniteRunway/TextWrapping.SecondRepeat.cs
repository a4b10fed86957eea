/*
 * Wrapping modes; NoWrap is 0 and so is the default.
 */
namespace Alvatec.InfiniteRunway {
	public enum TextWrapping {
		NoWrap, Wrap, WrapWithOverflow
	}
}
