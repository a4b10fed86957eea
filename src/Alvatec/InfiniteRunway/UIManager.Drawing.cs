/*
 * Static helpers draw item backgrounds, popups, centred button images and text, and glyphs onto a
 * RenderingContext, with colours from its palette and fonts from its font lookup. They keep no
 * state and take the context on every call. DrawLine is the exception: it draws through
 * RenderingContext.Instance. Localize returns its text unchanged, and UIControl.Draw only runs the
 * control's Render.
 */
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public enum ColorPaletteEffectTypes
    {
        Disabled,
    }

    /// <summary>
    /// The pieces the controls draw their buttons and items from, in the context's palette.
    /// </summary>
    public partial class UIManager
    {
        public static string Localize(string text)
        {
            return text;
        }

        public static void DrawItemBackground(RenderingContext context, Rectangle bounds, Padding padding, Texture2D image)
        {
            // Insets the bounds by the padding: bounds (10, 10, 100, 40) with padding 5 on each
            // side gives (15, 15, 90, 30).
            var inner = new Rectangle(bounds.X + padding.Left, bounds.Y + padding.Top, bounds.Width - padding.Left - padding.Right, bounds.Height - padding.Top - padding.Bottom);
            context.DrawRectangle(inner, context.Palette.BackgroundColor, context.Palette.ItemBorderColor, 1);
            if (image != null)
                context.DrawImage(image, inner);
        }

        public static void DrawPopup(RenderingContext context, UIControl control)
        {
            context.DrawRectangle(control.TransformedBounds, context.Palette.BackgroundColor, context.Palette.ItemBorderColor, 1);
        }

        public static void DrawButtonContent(RenderingContext context, int centerX, int centerY, Texture2D image, bool shadows)
        {
            // Centres the image at its own size; halving is integer, so a 4-pixel-wide image at
            // centerX 10 spans x 8 to 11.
            context.DrawImage(image, new Rectangle(centerX - image.Width / 2, centerY - image.Height / 2, image.Width, image.Height));
        }

        public static void DrawButtonContent(RenderingContext context, StringBuilder text, float fontSize, Vector2 center, Alignment alignment, (float widthRatio, float heightRatio) ratio, Color foreground)
        {
            // A fontSize of zero or less falls back to the default UI text size.
            int font = context.GetFont(Theme.DefaultFontFamily, fontSize > 0 ? fontSize : TextAttributes.DefaultUITextSize);
            Vector2 size = context.MeasureString(font, text);
            // Any alignment with the Right flag ends the text at center.X, and all others centre
            // it: a 40-wide string at center.X 100 starts at 60 or at 80. Vertically the text is
            // always centred.
            float left = (alignment & Alignment.Right) != 0 ? center.X - size.X : center.X - size.X / 2;
            context.DrawString(text, left, center.Y - size.Y / 2, font, foreground);
        }

        public static void DrawGlyph(RenderingContext context, string glyph, ColorPaletteEffectTypes effect, int centerX, int centerY, bool shadows)
        {
            int font = context.GetFont(Theme.DefaultGlyphFontFamily, TextAttributes.DefaultUITextSize);
            context.DrawText(font, glyph, new Vector2(centerX, centerY), context.Palette.ForegroundColor, HorizontalAlignment.Center, VerticalAlignment.Center);
        }
    }

    public partial class UIControl
    {
        public void Draw(RenderingContext context)
        {
            Render(context);
        }

        /// <summary>
        /// A one pixel line in the context the UI draws with.
        /// </summary>
        public static void DrawLine(Point start, Point end, Color color)
        {
            RenderingContext.Instance.DrawLine(start.ToVector2(), end.ToVector2(), color);
        }
    }
}
