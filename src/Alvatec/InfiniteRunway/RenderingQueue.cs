namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Before a root is drawn, marks every control below it that lies wholly outside its parent
    /// as clipped by the parent.
    /// </summary>
    public class RenderingQueue
    {
        public void DetectControlsInside(UIControl parent)
        {
            foreach (UIControl child in parent.Children)
            {
                child.ClippedByParent = !parent.Bounds.Intersects(child.Bounds);
                DetectControlsInside(child);
            }
        }
    }
}
