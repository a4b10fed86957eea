using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// How a line of text is drawn: font id (from GetFont), weight, top left position and colour.
    /// </summary>
    public struct TextAttributes
    {
        public const float DefaultUITextSize = 14;

        public int Font;
        public bool Emphasized;
        public Vector2 Position;
        public Color Color;
    }

    public partial class RenderingContext
    {
        public TextAttributes TextAttributes => new TextAttributes { Font = GetFont(FallbackFont, TextAttributes.DefaultUITextSize), Color = Color.White };

        public TextRenderer TextRenderer => textRenderer;

        /// <summary>
        /// Screen pixels per logical pixel.
        /// </summary>
        public double LogicalScreenScale { get; set; } = 1.0;

        public void DrawText(string text, ref TextAttributes attributes)
        {
            DrawString(text, attributes.Position.X, attributes.Position.Y, attributes.Font, attributes.Color);
        }

        public void DrawText(string text, float x, float y, HorizontalAlignment horizontal = HorizontalAlignment.Left)
        {
            DrawText(CurrentFont, text, new Vector2(x, y), Color.White, horizontal, VerticalAlignment.Top);
        }

        /// <summary>
        /// The text placed by its alignments about the position (Left/Top: the position is its top left).
        /// </summary>
        public void DrawText(int font, string text, Vector2 position, Color color, HorizontalAlignment horizontal, VerticalAlignment vertical)
        {
            var size = MeasureString(font, text);
            float x = horizontal == HorizontalAlignment.Center ? position.X - size.X / 2 : horizontal == HorizontalAlignment.Right ? position.X - size.X : position.X;
            float y = vertical == VerticalAlignment.Center ? position.Y - size.Y / 2 : vertical == VerticalAlignment.Bottom ? position.Y - size.Y : position.Y;
            DrawString(text, x, y, font, color);
        }
    }
}
