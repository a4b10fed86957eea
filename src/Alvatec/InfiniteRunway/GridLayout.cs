using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// How a column or row is sized: to its share of the free length (Auto, Relative by its
    /// weight; there is no measuring) or in pixels.
    /// </summary>
    public enum GridUnit { Auto, Pixel, Relative }

    /// <summary>
    /// A grid cell: column and row.
    /// </summary>
    public struct GridLocation
    {
        public int Column;
        public int Row;

        public GridLocation(int column, int row)
        {
            Column = column;
            Row = row;
        }
    }

    /// <summary>
    /// How a grid sizes itself across and down: Relative takes the length of its cell, AutoSize
    /// keeps its own.
    /// </summary>
    public class GridLayout
    {
        public enum Mode { Relative, AutoSize }

        public GridLayout(Mode horizontal, Mode vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }

        public Mode Horizontal { get; }

        public Mode Vertical { get; }
    }

    /// <summary>
    /// Which corners of a rounded box are rounded.
    /// </summary>
    public class RoundedRectanglePolygon
    {
        public enum Style { Normal, Bottom }
    }

    public partial class UIControl
    {
        public GridLocation GridPosition { set { Cell = (value.Column, value.Row, 1, 1); } }
    }

    public partial class Grid
    {
        public Grid(GridLayout layout) : this()
        {
            GridLayout = layout;
        }

        public GridLayout GridLayout { get; }

        public void AddColumnDefinition(ColumnDefinition column)
        {
            columns.Add(column);
            IsDirty = true;
        }

        public void AddRowDefinition(RowDefinition row)
        {
            rows.Add(row);
            IsDirty = true;
        }

        /// <summary>
        /// Draws a cell as its text, left and centred down.
        /// </summary>
        protected void OnCellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition column, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
        {
            int font = UIUtils.GetFontForCurrentDpi(Theme.DefaultFontFamily, Theme.TextSizes.Normal);
            context.DrawString(value, cellBounds.X, cellBounds.Y, cellBounds.Width, cellBounds.Height, font, foreground, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>
    /// A column whose cells its CellRendering handlers draw, when it has any.
    /// </summary>
    public class DataGridTextColumn : DataGridColumnDefinition
    {
        public DataGridTextColumn(GridUnit unit, float size)
        {
            HasStar = unit != GridUnit.Pixel;
            Percentage = unit == GridUnit.Relative ? size : 0;
            Width = unit == GridUnit.Pixel ? (int)size : 0;
        }

        public event DataGrid.RenderingCellDelegate CellRendering;

        internal DataGrid Owner { get; set; }

        internal bool RenderCell(RenderingContext context, object item, string value, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
        {
            if (CellRendering == null || Owner == null)
                return false;
            CellRendering(Owner, context, item, value, this, rowBounds, columnIndex, cellBounds, foreground);
            return true;
        }
    }
}
