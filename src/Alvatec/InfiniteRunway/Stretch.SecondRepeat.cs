/*
 * Stretch modes; Uniform, not None, is 0 and so is the default.
 */
namespace Alvatec.InfiniteRunway {
	public enum Stretch {
		Uniform, None, UniformToFill, Fill
	}
}
