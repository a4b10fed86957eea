/*
 * Adds a loading flag, data-source assignment, a scroll reset and cell geometry to the grid.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A grid filled from a list that loads elsewhere.
    /// </summary>
    public partial class DataGrid
    {
        public bool IsLoading { get; set; }

        public void SetDataSource(object items)
        {
            ItemsSource = items;
        }

        public void ResetScrolling()
        {
            listBox.ScrollOffset = 0;
        }

        public Rectangle GetCellBounds(int row, int column)
        {
            // Every cell spans the full grid width, so the column does not affect the result: row
            // 3 with 20 px items scrolled by 10 starts 3 * 20 - 10 = 50 px below the top.
            return new Rectangle(Bounds.X, Bounds.Y + row * listBox.ItemHeight - (int)listBox.ScrollOffset, Bounds.Width, listBox.ItemHeight);
        }
    }
}
