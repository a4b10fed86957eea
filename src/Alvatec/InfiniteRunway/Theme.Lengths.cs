using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The theme as controls use it while drawing: layout lengths turned into screen pixels and
    /// back (both axes scale alike), text measured in the theme's fonts, line spacing, border
    /// thickness and the controls' colours.
    /// </summary>
    public partial class Theme
    {
        public int LineSpacing { get; set; } = 4;

        public Color ControlForegroundColor { get; set; } = Color.White;

        public Color ControlActiveForegroundColor { get; set; } = OrangeColor;

        public Color ControlBackgroundColor { get; set; } = DarkBlueColor;

        public static int BorderThickness { get; set; } = 1;

        public int NormalizeLength(float length)
        {
            return UIUtils.ScaleForCurrentDPI((int)length);
        }

        public int NormalizeLength(bool horizontal, int length)
        {
            return NormalizeLength(length);
        }

        /// <summary>
        /// Screen pixels back into layout length: at 144 dpi 15 gives 10.
        /// </summary>
        public int RevertLength(int length)
        {
            return (int)System.Math.Round(length * 96f / PlatformManager.ScreenDpi);
        }

        /// <summary>
        /// The size of one line of text in the default font at the small text size.
        /// </summary>
        public Size MeasureWord(string text, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, int maxWidth)
        {
            Vector2 size = RenderingContext.Instance.MeasureString(UIUtils.GetFontForCurrentDpi(DefaultFontFamily, TextSizes.Small), text);
            return new Size(System.Math.Min(size.X, maxWidth), size.Y);
        }

        /// <summary>
        /// The size of a glyph of the glyph font at the given size, with the padding added on each
        /// axis.
        /// </summary>
        public Vector2 MeasureIconWithAdditionalPadding(string glyph, float fontSize, int padding)
        {
            return RenderingContext.Instance.MeasureString(UIUtils.GetFont(DefaultGlyphFontFamily, fontSize), glyph) + new Vector2(padding);
        }
    }
}
