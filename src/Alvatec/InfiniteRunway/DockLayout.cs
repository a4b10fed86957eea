using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Lays a grid's children over the grid's whole area, each inside its margin and at its own
    /// size where its alignment is not stretched.
    /// </summary>
    public class DockLayout
    {
        public void Arrange(ContainerControl container)
        {
            if (container.Children == null)
                return;
            foreach (var child in container.Children)
                child.Bounds = Grid.Place(child, container.Bounds);
        }
    }
}
