/*
 * A slider whose track and thumb hooks draw nothing, so only the base Render's horizontal bar and
 * text appear; the snapping sliders build on it.
 */
namespace Alvatec.InfiniteRunway
{
	using Microsoft.Xna.Framework;

	/// <summary>
	/// This is the common slider template.
	/// </summary>
	public class SimpleSlider : Slider
	{
		private bool largeTrack;

		public bool LargeTrack
		{
			set
			{
				largeTrack = value;
			}
		}

		public Microsoft.Xna.Framework.Graphics.Texture2D SliderThumb { get; set; }

		#region Methods

		protected override void RenderTrack(Alvatec.Framework.RenderingContext context)
		{
		}

		protected override void RenderThumb(Alvatec.Framework.RenderingContext context)
		{
		}

		#endregion Methods
	}
}
