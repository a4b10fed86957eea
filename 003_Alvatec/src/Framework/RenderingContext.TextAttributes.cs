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
    }
}
