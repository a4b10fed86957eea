using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class RectangleShape : Shape
    {
        /// <summary>
        /// Adds no setup of its own beyond Shape's.
        /// </summary>
        public RectangleShape()
            : base()
        {
        }

        public int CornerRadius { get; set; }

        Color fillColor;

        public Color BorderColor { set { Stroke = value; } }

        public float BorderWidth { set { StrokeThickness = (int)value; } }

        public Color FillColor { set { fillColor = value; Fill = value; } }

        public RoundedRectanglePolygon.Style Style { get; set; }

        /// <summary>
        /// The fill colour's alpha.
        /// </summary>
        public int BoxAlpha { set { Fill = new Color(fillColor.R, fillColor.G, fillColor.B, value); } }

        /// <summary>
        /// Fills its bounds and draws its border, each where its colour is not transparent.
        /// </summary>
        public override void Render(RenderingContext context)
        {
            if (IsVisible)
                context.DrawRectangle(Bounds, Fill, Stroke, StrokeThickness);
        }
    }
}
