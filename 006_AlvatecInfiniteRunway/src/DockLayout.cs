using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Lays a grid's children over the grid's whole area.
    /// </summary>
    public class DockLayout
    {
        public void Arrange(ContainerControl container)
        {
            if (container.Children == null)
                return;
            foreach (var child in container.Children)
                child.Bounds = container.Bounds;
        }
    }
}
