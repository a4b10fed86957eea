/*
 * Value type holding four integer edge insets. The constructors fill all four from one value, from
 * a horizontal and vertical pair, or one by one. Empty has every side at zero.
 */
namespace Alvatec.InfiniteRunway
{
    public struct Padding
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;
        public static readonly Padding Empty = new Padding(0);

        public Padding(int all)
        {
            Left = all;
            Right = all;
            Top = all;
            Bottom = all;
        }

        /// <summary>
        /// The first argument sets both horizontal sides and the second both vertical ones, so
        /// Padding(5, 10) gives Left and Right 5, Top and Bottom 10.
        /// </summary>
        public Padding(int LeftRight, int TopBottom)
        {
            Left = LeftRight;
            Right = LeftRight;
            Top = TopBottom;
            Bottom = TopBottom;
        }

        public Padding(int Left, int Right, int Top, int Bottom)
        {
            this.Left = Left;
            this.Right = Right;
            this.Top = Top;
            this.Bottom = Bottom;
        }
    }
}
