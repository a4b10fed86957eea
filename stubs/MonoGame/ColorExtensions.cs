// Stand-in for the customised MonoGame's Color.TransparentBlack, Color.WithOpacity, Color.WithAlpha and Color.MultiplyAlpha.
namespace Microsoft.Xna.Framework
{
    public static class ColorExtensions
    {
        extension(Color color)
        {
            public static Color TransparentBlack => Color.Transparent;

            /// <summary>
            /// Scales every channel, as MonoGame's colors are premultiplied by alpha.
            /// </summary>
            public Color WithOpacity(float opacity) => color * opacity;

            /// <summary>
            /// The same colour with another alpha, e.g. for a translucent highlight.
            /// </summary>
            public Color WithAlpha(byte alpha) => new Color(color.R, color.G, color.B, alpha);

            /// <summary>
            /// The colour at the fraction of its opacity.
            /// </summary>
            public Color MultiplyAlpha(float scale) => color * scale;
        }
    }
}
