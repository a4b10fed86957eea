using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public enum SwipeType
    {
        None,
    }

    /// <summary>
    /// A colour of a knob's style, read by its channels.
    /// </summary>
    public struct StyleColor
    {
        public byte Red, Green, Blue, Alpha;

        public static implicit operator StyleColor(Color color)
        {
            return new StyleColor { Red = color.R, Green = color.G, Blue = color.B, Alpha = color.A };
        }
    }

    /// <summary>
    /// How a knob is drawn: its margin, the foreground of its rows, columns and ring, and its
    /// background.
    /// </summary>
    public class KnobStyle
    {
        public int Margin;
        public int ColumnForeground;
        public int RowForeground;
        public int CircumferenceForeground;
        public StyleColor Background;
    }

    /// <summary>
    /// A text cell of a grid.
    /// </summary>
    public class GridTextItem
    {
        public string Text;
    }

    public class KnobGridItem
    {
        public object Item = new GridTextItem();
    }

    /// <summary>
    /// The knob's drawing and timing state: the times (in seconds of Update) its held steps are
    /// counted in, its style and the texts it shows.
    /// </summary>
    public partial class ValueKnobControl
    {
        protected KnobStyle style = new KnobStyle();
        protected float sizeProporton;
        protected int PretransitionUpdates;
        protected StringBuilder sb = new StringBuilder();
        protected float currentTime;
        protected float startTime;
        protected float touchTimeStep;
        protected float intervalTime;
        protected bool isHolding;
        protected bool showUpdates;
        protected Color foreground = Color.White;
        protected KnobGridItem gridItem = new KnobGridItem();

        protected SwipeType Swipe { get; set; }
        protected bool IsMouseOver => FingerDown;
        protected bool IsPressed => FingerDown;

        /// <summary>
        /// The value as the knob shows it.
        /// </summary>
        protected StringBuilder ValueText => sb;

        /// <summary>
        /// The text drawn in the middle of the knob.
        /// </summary>
        protected void EfficientDraw(RenderingContext context, StringBuilder text)
        {
            UIManager.DrawButtonContent(context, text, 0, TransformedBounds.Center.ToVector2(), Alignment.Center, (1, 1), foreground);
        }
    }
}
