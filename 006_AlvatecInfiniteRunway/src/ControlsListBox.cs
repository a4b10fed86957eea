namespace Alvatec.InfiniteRunway
{
    using Alvatec.Framework;
    using Alvatec.InfiniteRunway.UI;
    using System.Collections.Generic;

    /// <summary>
    /// Scrolling list of fixed-height rows with optional separator lines.
    /// </summary>
    public class ControlsListBox : ScrollViewer
    {
        private List<UIControl> controls;
        private bool hideSeparatorLines;
        public Grid grid;
        private Canvas canvas;
        /// <summary>
        /// Every row uses this height; the total content height and scroll position are worked out
        /// from it.
        /// </summary>
        public int ItemHeight;
        /// <summary>
        /// Cached sum of the row heights, used for the scroll extent. Example: 12 rows of height 40
        /// give 480.
        /// </summary>
        private int totalItemsHeight;

        public List<UIControl> Controls
        {
            set
            {
            }
        }

        public bool HideSeparatorLines
        {
            set
            {
            }
        }
        
        public ControlsListBox()
        {
        }
        /// <summary>
        /// Scrolls so that the given row is visible.
        /// </summary>
        public void BringSelectedItemIntoView(UIControl control)
        {

        }
        public override void Render(RenderingContext context)
        {

        }

        public override void Update(float p)
        {
            base.Update(p);
        }

        private void RefreshBounds()
        {

        }

        public void AddControl(UIControl control)
        {

        }
        internal void RemoveControl(UIControl control)
        {

        }
        private void RefreshItems()
        {

        }

        /// <summary>
        /// Row layout depends on the width, so a change in bounds requires the rows to be laid out
        /// again.
        /// </summary>
        protected override void OnBoundsChanged()
        {

        }

        internal void Clear()
        {

        }
    }
}
