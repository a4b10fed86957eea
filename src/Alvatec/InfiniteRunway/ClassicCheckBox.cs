/*
 * Draws a checkbox as a small horizontal indicator bar near the bottom of the control, cyan when
 * checked and dark teal when not. It replaces the orange checked outline drawn by the base class.
 * The surrounding background, outline, image and text still come from the base class's render
 * path.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class ClassicCheckBox : FlatCheckBox
    {
        public ClassicCheckBox()
        {
        }

        Rectangle lightRect;
        Rectangle textRect;
        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
        }

        public override void DrawCheckbox(RenderingContext context, ref Rectangle bounds)
        {
            // Size comes from TransformedBounds but position from the passed bounds. Off-screen
            // rendering passes LocalBounds, so the bar keeps its on-screen size. For a 100×40
            // control the bar is 75×6, centred, with its top 10 px above the bottom edge.
            var lwidth = (int)(TransformedBounds.Width * 0.75f);
            var lheight = (int)(TransformedBounds.Height * 0.15f);
            lightRect = new Rectangle(
                bounds.Center.X - lwidth / 2,
                bounds.Bottom - bounds.Height / 4,
                lwidth,
                lheight);

            // Recomputed on every draw: the strip from the top of the bounds down to the top of
            // the light bar.
            textRect = new Rectangle(bounds.Left, bounds.Top, bounds.Width, lightRect.Top - bounds.Top);

            var onColor = new Color(72, 227, 255);
            var offColor = new Color(21, 74, 83);
            var outlineColor = Color.Gray;

            var lightColor = offColor;
            if (Checked)
            {
                lightColor = onColor;
            }

            context.DrawRectangle(lightRect, lightColor, outlineColor);
        }
    }
}
