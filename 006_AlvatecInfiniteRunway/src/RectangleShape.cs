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

        /// <summary>
        /// Draws nothing; stroke and fill set on it have no visible effect.
        /// </summary>
        public override void Render(RenderingContext context)
        {
        }
    }
}
