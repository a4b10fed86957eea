namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A scroll view as a page fills it: the grid that scrolls, and the button kept over it.
    /// </summary>
    public partial class ScrollViewer
    {
        public OverlayButton OverlayButton { get; set; }

        /// <summary>
        /// A new grid takes the place of the one before.
        /// </summary>
        public Grid Content
        {
            get { return Child as Grid; }
            set
            {
                if (Child != null)
                    RemoveChild(Child);
                AddChild(value);
            }
        }
    }
}
