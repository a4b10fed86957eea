using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The rows' defaults and colours: the height and least width of a row, where the first row
    /// starts on the screen, the selected row's highlight and the text colour.
    /// </summary>
    public partial class ResizableListBox
    {
        public int LineHeight { get; set; } = 40;

        public int LineWidth { get; set; }

        public Color SecondaryColor { get; set; } = Theme.LightBlueColor;

        public Color RenderingForeground { get; set; } = Color.White;

        /// <summary>
        /// Lays the rows out again once the list has its size.
        /// </summary>
        public void Measure(Size size)
        {
            UpdateSource();
        }

        /// <summary>
        /// The screen y of the first row: the top of the list less the scroll offset.
        /// </summary>
        protected int OffsetY
        {
            get { return Bounds.Y - (int)ScrollOffset; }
        }
    }
}
