/*
 * Draws a fixed-size rounded pill with the word GET and the pro badge glyph inside a Button's
 * area, and opens a new LoginSubscriptionPage when clicked. The constructor resolves the fonts and
 * pill size for the current DPI. Render places the pill from the transformed bounds and alignment
 * on every frame. Pressed colors apply only while a finger is down on an enabled button.
 */
#region

using Alvatec.Framework;
using Microsoft.Xna.Framework;

#endregion

namespace Alvatec.InfiniteRunway
{
    internal class UpgradeButton : Button
    {
        private int textFont;
        private int glyphFont;

        private int width { get; set; }
        private int height { get; set; }

        public UpgradeButton()
        {
            // Turns off the base outline and background, leaving the pill drawn in Render as the
            // only fill.
            ShowOutline = false;
            ShowBackground = false;

            textFont = UIUtils.GetFontForCurrentDpi(Theme.Fonts.Segoe, Theme.TextSizes.ExtraLarge);
            glyphFont = UIUtils.GetFontForCurrentDpi(Theme.Fonts.RenleLix, Theme.TextSizes.SuperLarge);
            width = UIUtils.ScaleForCurrentDPI(150);
            height = UIUtils.ScaleForCurrentDPI(40);
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);

            var curBackgroundColor = Theme.ProUpgradeColor;
            var curForegroundColor = Color.White;

            if (fingerDown && Enabled)
            {
                curBackgroundColor = PressedBackgroundColor;
                curForegroundColor = PressedForegroundColor;
            }

            // Centers the pill horizontally. With a TransformedBounds X of 100, a width of 300 and
            // a pill width of 150, X is 100 + 75 = 175. Y sits 4 scaled units below the top.
            Rectangle textBounds = new Rectangle(
                TransformedBounds.X + (TransformedBounds.Width - width) / 2,
                TransformedBounds.Y + UIUtils.ScaleForCurrentDPI(4),
                width, height);

            if (HorizontalAlignment == HorizontalAlignment.Right)
            {
                textBounds.X = TransformedBounds.Right - textBounds.Width - UIUtils.ScaleForCurrentDPI(19);
            }

            if (VerticalAlignment == VerticalAlignment.Bottom)
            {
                // Still measured from Top, only 14 scaled units down instead of 4.
                textBounds.Y = TransformedBounds.Top + UIUtils.ScaleForCurrentDPI(14);
            }

            context.DrawRectangle(textBounds, curBackgroundColor, Color.White, 0.0f, 16.0f);

            // The 19 and 63 offsets are relative to the pill, so the text and badge follow it when
            // alignment moves it.
            context.DrawString("GET", textBounds.X + UIUtils.ScaleForCurrentDPI(19), textBounds.Y,
                textBounds.Width, textBounds.Height, textFont, curForegroundColor);

            context.DrawString(Theme.Glyphs.ProBadge,
                textBounds.X + UIUtils.ScaleForCurrentDPI(63),
                textBounds.Y + (float)UIUtils.ScaleForCurrentDPI(2.5f),
                glyphFont, curForegroundColor);

        }

        protected override void OnButtonClicked()
        {
            base.OnButtonClicked();

            // Runs after the base handler and creates a new page on every click.
            WindowContainer.Instance.Navigate(new LoginSubscriptionPage());
        }

    }
}
