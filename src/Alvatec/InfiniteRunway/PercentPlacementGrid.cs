using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Places controls by fractions of an area: a control added at (0.5, 0.5) is centred in it.
    /// </summary>
    public class PercentPlacementGrid
    {
        private readonly Rectangle area;

        public PercentPlacementGrid(Rectangle area)
        {
            this.area = area;
        }

        public void Add(UIControl control, float x, float y)
        {
            var bounds = control.Bounds;
            control.Bounds = new Rectangle(area.X + (int)(x * area.Width) - bounds.Width / 2, area.Y + (int)(y * area.Height) - bounds.Height / 2, bounds.Width, bounds.Height);
        }
    }
}
