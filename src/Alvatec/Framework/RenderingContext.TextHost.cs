using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    public enum TextStretchType { None, PerLineJustify }

    public enum TextSpaceMode { WordSpace }

    public enum TextWrapMode { TextWrap }

    public enum TextLineBreakMode { Default }

    /// <summary>
    /// How the context lays out the texts drawn through it: wrapped at a width, at a scale of the
    /// font, in a colour, moved by a translation.
    /// </summary>
    public class TextHost
    {
        public TextStretchType StretchType;
        public TextSpaceMode SpaceMode;
        public TextWrapMode WrapMode;
        public TextLineBreakMode LineBreakMode;
        public int MaxWidth;
        public Color DefaultColor = Color.White;
        public float FontScale = 1f;
        public bool Multiline;

        /// <summary>
        /// Where the texts drawn through the host are moved to.
        /// </summary>
        public Vector2 Translation;
    }

    public partial class RenderingContext
    {
        /// <summary>
        /// A context that only lays texts out (its Host); measuring goes through the drawing one.
        /// </summary>
        public RenderingContext()
        {
        }

        public TextHost Host { get; } = new TextHost();

        /// <summary>
        /// A context that only lays texts out has nothing to flush.
        /// </summary>
        public void Finish()
        {
        }
    }
}
