/*
 * Holds the measured width and height of a run of text.
 */
namespace Alvatec.Framework {
	public struct TextMetrics {
		public float Width;
		public float Height;
	}
}
