/*
 * A display-only slider: finger presses are ignored, so dragging never changes the value, and the
 * track and thumb hooks draw nothing.
 */
namespace Alvatec.InfiniteRunway
{
	using Microsoft.Xna.Framework;

	public class ProgressSlider : Slider
	{
		#region Methods

		internal override void OnFingerPressed(TouchActionEventArgs e)
		{
			// do nothing
		}

		protected override void RenderTrack(Alvatec.Framework.RenderingContext context)
		{
		}

		protected override void RenderThumb(Alvatec.Framework.RenderingContext context)
		{
		}

		#endregion Methods
	}
}
