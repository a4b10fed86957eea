namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A button drawn over a page's content, such as the back button of a page layout.
    /// </summary>
    public class OverlayButton : Button
    {
    }
}
