// Stand-in for the customised MonoGame's Color.TransparentBlack and Color.WithOpacity.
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
        }
    }
}
