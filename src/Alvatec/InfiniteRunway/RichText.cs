using System.Text;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Text built piece by piece, with the font, size and colour it is to be shown in; a text
    /// block shows it in the last of them.
    /// </summary>
    public class RichText
    {
        private readonly StringBuilder text;

        public string DefaultFont { get; set; }
        public int DefaultFontSize { get; set; }
        public Color DefaultColor { get; set; } = Color.White;

        public RichText(string text)
        {
            this.text = new StringBuilder(text);
        }

        public void Append(string value)
        {
            text.Append(value);
        }

        /// <summary>
        /// The text is drawn in one colour, the default one.
        /// </summary>
        public void Append(string value, Color color)
        {
            text.Append(value);
        }

        public void AppendLine()
        {
            text.AppendLine();
        }

        public string Text => text.ToString();

        public override string ToString()
        {
            return text.ToString();
        }
    }
}
