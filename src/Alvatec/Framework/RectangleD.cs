using System;

namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's Rectangle: X/Y is the Left/Top corner and Y grows
    /// toward Bottom; the right and bottom edges are outside.
    /// </summary>
    public struct RectangleD
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public RectangleD(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double Left { get { return X; } }

        public double Right { get { return X + Width; } }

        public double Top { get { return Y; } }

        public double Bottom { get { return Y + Height; } }

        public static RectangleD FromMinMax(double minX, double minY, double maxX, double maxY)
        {
            return new RectangleD(minX, minY, maxX - minX, maxY - minY);
        }

        public bool Contains(double x, double y)
        {
            return X <= x && x < X + Width && Y <= y && y < Y + Height;
        }

        public bool Intersects(RectangleD value)
        {
            return value.Left < Right && Left < value.Right && value.Top < Bottom && Top < value.Bottom;
        }

        /// <summary>
        /// True when some part of the segment a-b lies inside: the segment is clipped against the
        /// four edges in turn (Liang-Barsky) and survives with a non-empty range.
        /// </summary>
        public bool Intersects(Vector2D a, Vector2D b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double t0 = 0.0, t1 = 1.0;
            return Clip(-dx, a.X - Left, ref t0, ref t1) && Clip(dx, Right - a.X, ref t0, ref t1) &&
                Clip(-dy, a.Y - Top, ref t0, ref t1) && Clip(dy, Bottom - a.Y, ref t0, ref t1);
        }

        private static bool Clip(double p, double q, ref double t0, ref double t1)
        {
            if (p == 0)
                return q >= 0;
            double t = q / p;
            if (p < 0)
                t0 = Math.Max(t0, t);
            else
                t1 = Math.Min(t1, t);
            return t0 <= t1;
        }

        public void Inflate(double horizontalAmount, double verticalAmount)
        {
            X -= horizontalAmount;
            Y -= verticalAmount;
            Width += horizontalAmount * 2;
            Height += verticalAmount * 2;
        }
    }
}
