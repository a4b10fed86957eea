using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    public enum TextStretchType { None, PerLineJustify }

    public enum TextSpaceMode { WordSpace }

    public enum TextWrapMode { TextWrap }

    public enum TextLineBreakMode { Default }

    /// <summary>
    /// How the context lays out the texts drawn through it: wrapped at a width, at a scale of the
    /// font, in a colour.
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
        /// Where the texts drawn through the Host are moved to.
        /// </summary>
        public Vector2 Translation { get; private set; }

        public void Translate(float x, float y)
        {
            Translation += new Vector2(x, y);
        }

        /// <summary>
        /// A context that only lays texts out has nothing to flush.
        /// </summary>
        public void Finish()
        {
        }
    }
}
