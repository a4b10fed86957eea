namespace Alvatec.Framework
{
    /// <summary>
    /// Single-precision counterpart of XNA's Rectangle: X/Y is the Left/Top corner.
    /// </summary>
    public struct RectangleF
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float Left { get { return X; } }

        public float Right { get { return X + Width; } }

        public float Top { get { return Y; } }

        public float Bottom { get { return Y + Height; } }
    }
}
