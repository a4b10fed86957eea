using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// A colour as four bytes, R G B A.
    /// </summary>
    public struct ColorM4b
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public static readonly ColorM4b Yellow = new ColorM4b(Color.Yellow);

        public ColorM4b(Color color)
        {
            R = color.R;
            G = color.G;
            B = color.B;
            A = color.A;
        }
    }
}
