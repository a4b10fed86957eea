/*
 * Draws one icon-font glyph rotated about the centre of its bounds, and Update turns it by 500
 * degrees per unit of p.
 */
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class Spinner : ContainerControl
	{
		float spinnerRotation;
		int glyphFont;
		public bool Initialized;
		int fontSize;

        public Color Color { get; set; } 

        /// <summary>
        /// How far the glyph has turned, in radians.
        /// </summary>
        public float Angle { get { return spinnerRotation; } set { spinnerRotation = value; } }
        
        /// <summary>
        /// Looks up a DPI-specific handle for the glyph font at this size.
        /// </summary>
        public void SetFontSize(int fontSize)
		{
            glyphFont = UIUtils.GetFontForCurrentDpi("RenleLix", fontSize);
        }

        public Spinner()
		{
            Color = Color.White;
            SetFontSize(Theme.TextSizes.Large);
        }
		
		/// <summary>
		/// Leaves Color at its default, so callers set it themselves, as the splash screen does.
		/// </summary>
		public Spinner(int fontSize)
		{
            SetFontSize(fontSize);
        }
		
		public override void Render(RenderingContext context)
		{
			if (!IsVisible)
				return;

			Rectangle tb = TransformedBounds;
			// Moves the centre to the origin, rotates, then moves it back, so the glyph spins in
			// place.
			var m = MatrixD.CreateTranslation(-tb.Center.X, -tb.Center.Y, 0) * MatrixD.CreateRotationZ(spinnerRotation) * MatrixD.CreateTranslation(tb.Center.X , tb.Center.Y , 0);
			if (TransformedBounds.Height > 0)
			{
				context.PushClip(TransformedBounds);
				context.PushTransform(m.ToMatrix());
                context.DrawString("\uE832", ref tb, glyphFont, Color, VerticalAlignment.Middle, HorizontalAlignment.Middle);
				context.Pop();
                context.Pop();
			}

			base.Render(context);
		}

		 
		public override void Update(float p)
        {
			// Example: p = 0.016 adds 8 degrees; the angle keeps growing without wrapping.
			spinnerRotation += MathHelper.ToRadians(p * 500);
			base.Update(p);
		}
	}
}
