using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;

namespace Alvatec.Assets
{
    /// <summary>
    /// The fonts the panels draw in, as font handles of the rendering context.
    /// </summary>
    public static class Fonts
    {
        public static int NORMAL => UIUtils.GetFontForCurrentResolution(Theme.DefaultFontFamily, Theme.TextSizes.Medium);

        public static int GRADEDIT_SMALL => UIUtils.GetFontForCurrentResolution(Theme.DefaultFontFamily, Theme.TextSizes.Small);

        public static int GLPYHS_LARGE => UIUtils.GetFontForCurrentResolution(Theme.DefaultGlyphFontFamily, Theme.TextSizes.Large);
    }

    /// <summary>
    /// The glyphs of the glyph font by name.
    /// </summary>
    public enum Glyphs { Events_Violation }

    /// <summary>
    /// Text drawn at a point in a font, or in the font set last.
    /// </summary>
    public static class TextDrawing
    {
        static int currentFont;

        public static void DrawString(this RenderingContext context, string text, Vector2 position, Rectangle bounds, Color color, int font)
        {
            context.DrawString(text, position.X, position.Y, bounds.Right - position.X, bounds.Bottom - position.Y, font, color);
        }

        public static void SetFont(this RenderingContext context, int font)
        {
            currentFont = font;
        }

        public static void DrawText(this RenderingContext context, string text, Vector2 position, Color color)
        {
            context.DrawString(text, position.X, position.Y, currentFont, color);
        }
    }
}

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The panels' texts, from the app's resources.
    /// </summary>
    public static class Strings
    {
        public static string SWITCH => Resources.AppResources.Global_Switch;

        public static string CLOSE => Resources.AppResources.Global_Close;

        public static string VIOLATION => Resources.AppResources.Global_Violation;
    }
}
