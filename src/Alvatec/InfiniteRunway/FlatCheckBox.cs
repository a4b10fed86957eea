/*
 * Renders a flat-style checkbox with a filled background, a white outline (gray when disabled) and
 * its text in the bottom-right corner. Rendering is bracketed by opacity push and pop calls.
 * Drawing goes either directly or through the base off-screen path, and both end in the same
 * private routine. That routine draws the background and then calls the virtual DrawCheckbox hook.
 * After the hook it draws the image, raises the Rendering event and draws the text last, so
 * subclasses only change how the checked state looks.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class FlatCheckBox : CheckBox
    {
        public FlatCheckBox()
        {
            this.ForegroundColor = Color.White;
            this.PressedForegroundColor = Color.LightGray;
            this.ShowBackground = true;
            this.ShowOutline = true;
        }

        public override void Render(RenderingContext context)
        {
            if (!Visibility)
            {
                return;
            }
            // ApplyOpacity and PopOpacity must stay paired; the early return for hidden controls
            // comes before the push, so nothing is left pushed.
            base.ApplyOpacity(context);
            if (base.IsRenderingOffScreen)
            {
                base.Render(context);
            }
            else
            {
                this.RenderControl(context);
            }
            base.PopOpacity(context);
        }

        public override void RenderOffScreen(RenderingContext context)
        {
            this.RenderControl(context);
        }

        private void RenderControl(RenderingContext context)
        {
            // Set on every render, so any value assigned from outside is overwritten before it is
            // used.
            this.PressedBackgroundColor = new Color(1f, 1f, 1f, 0.2f);
            Rectangle bounds = base.IsRenderingOffScreen ? base.LocalBounds : base.TransformedBounds;
            // Disabled controls get a gray outline even when ShowOutline is false.
            Color outlineColor = base.ShowOutline ? Color.White : Color.Transparent;
            if (!Enabled)
            {
                outlineColor = Color.Gray;
            }

            context.DrawRectangle(bounds, this.ShowBackground ? this.BackgroundColor : Color.Transparent, outlineColor);
            // The hook runs after the background fill and before the text, so whatever it draws
            // sits between them; bounds are passed by ref, so an override can change the rectangle
            // the text is later laid out in.
            DrawCheckbox(context, ref bounds);

            if (base.IsBound && base.ShowBoundValue)
            {
                // When bound, the displayed text is refreshed from the bound value on every frame.
                Text = GetBoundValueString();
            }
            Color bgColor = this.BackgroundColor;
            Color fgColor = this.ForegroundColor;
            // While a finger is down, the pressed colours replace the normal ones; only fgColor is
            // used later, for the text.
            if (this.fingerDown)
            {
                bgColor = PressedBackgroundColor;
                fgColor = this.PressedForegroundColor;
            }

            RenderImage(context);
            if (Rendering != null)
            {
                this.Rendering(this, context);
            }
            if (!string.IsNullOrEmpty(Text))
            {
                context.DrawString(Text, ref bounds, base.Font, fgColor, VerticalAlignment.Bottom, HorizontalAlignment.Right);
            }
        }

        /// <summary>
        /// Default look: nothing when unchecked; when checked, an orange outline whose 2 px width
        /// is scaled to the current resolution, drawn only if ShowOutline is set.
        /// </summary>
        public virtual void DrawCheckbox(RenderingContext context, ref Rectangle bounds)
        {
            Color outlineColor = Color.Transparent;
            float thickness = 1;
            if (Checked)
            {
                outlineColor = Color.Orange;
                thickness = UIUtils.ScaleForCurrentResolution(2f);
                context.DrawRectangle(bounds, Color.Transparent, this.ShowOutline ? outlineColor : Color.Transparent, thickness);
            }
        }
    }


}
