/*
 * Text alignment choices. Start is zero, so it is the default when unset.
 */
namespace Alvatec.Framework{
	public enum TextAlign : int {
		Start,
		End,
		Left,
		Right,
		Center,
	}
}
