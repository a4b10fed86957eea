using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Places the grid's children in its cells. A column (row) of a fixed width (height) takes
    /// that many pixels, and the star ones share what is left by their percentage (equally when
    /// none is given); with no definitions the grid is one cell. A child fills its cells inside
    /// its margin unless its alignment keeps its own size.
    /// </summary>
    public partial class Grid
    {
        /// <summary>
        /// Column widths in pixels, -1 for a star column.
        /// </summary>
        public double[] ColumnSizes
        {
            set { columns = value.Select(w => new ColumnDefinition { Width = w < 0 ? 0 : (int)w, HasStar = w < 0, IsAbsolute = w == 0 }).ToList(); IsDirty = true; }
        }

        public double[] RowSizes
        {
            set { rows = value.Select(h => new RowDefinition { Height = h < 0 ? 0 : (int)h, HasStar = h < 0, IsAbsolute = h == 0 }).ToList(); IsDirty = true; }
        }

        /// <summary>
        /// Adds the child in its cells; a row height or width of 0 or more sizes its row or
        /// column.
        /// </summary>
        public void AddChildToGrid(UIControl control, int row, int column, int rowSpan, int columnSpan, float rowWidth, float rowHeight)
        {
            AddChild(column, row, columnSpan, rowSpan, control);
            if (rowHeight >= 0 && row < rows.Count)
                rows[row].Height = (int)rowHeight;
            if (rowWidth >= 0 && column < columns.Count)
                columns[column].Width = (int)rowWidth;
        }

        public void AddColumnDefinition(double size, UnitType unit, int minimum)
        {
            columns.Add(unit == UnitType.Percent ? new ColumnDefinition { HasStar = true, Percentage = size } : new ColumnDefinition { Width = System.Math.Max(minimum, (int)size) });
        }

        /// <summary>
        /// Lays the cells out in the grid's bounds now.
        /// </summary>
        public void Measure(Size size)
        {
            UpdateLayout();
        }

        public override void Update(float p)
        {
            if (IsDirty)
            {
                IsDirty = false;
                UpdateLayout();
            }
            base.Update(p);
        }

        private void ArrangeCells()
        {
            int[] x = Split(Bounds.X, Bounds.Width, columns.Select(c => (c.HasStar || c.Width == 0 && !c.IsAbsolute, c.Width, c.Percentage)).ToList());
            int[] y = Split(Bounds.Y, Bounds.Height, rows.Select(r => (r.HasStar || r.Height == 0 && !r.IsAbsolute, r.Height, r.Percentage)).ToList());
            foreach (var item in items)
            {
                int column = Math.Min(item.Column, x.Length - 2), row = Math.Min(item.Row, y.Length - 2);
                int right = x[Math.Min(column + Math.Max(item.ColumnSpan, 1), x.Length - 1)];
                int bottom = y[Math.Min(row + Math.Max(item.RowSpan, 1), y.Length - 1)];
                item.Control.Bounds = Place(item.Control, new Rectangle(x[column], y[row], right - x[column], bottom - y[row]));
            }
            // Children added straight to Children (not through AddChild) take their cell: (0, 0)
            // unless Place gave another.
            foreach (var child in Children.Where(c => (c.HasCell || c.Parent != this) && !items.Any(i => i.Control == c)))
            {
                int column = Math.Min(child.Cell.Column, x.Length - 2), row = Math.Min(child.Cell.Row, y.Length - 2);
                int right = x[Math.Min(column + child.Cell.ColumnSpan, x.Length - 1)], bottom = y[Math.Min(row + child.Cell.RowSpan, y.Length - 1)];
                child.Bounds = Place(child, new Rectangle(x[column], y[row], right - x[column], bottom - y[row]));
            }
        }

        /// <summary>
        /// The edges of the parts of a length: fixed parts first, then the star parts share the
        /// rest by weight (a part of an infinite weight takes it all).
        /// </summary>
        private static int[] Split(int start, int length, List<(bool Star, int Size, double Weight)> parts)
        {
            if (parts.Count == 0)
                parts.Add((true, 0, 0));
            int free = Math.Max(0, length - parts.Where(p => !p.Star).Sum(p => p.Size));
            double weights = parts.Where(p => p.Star).Sum(p => p.Weight > 0 ? p.Weight : 1);
            var edges = new int[parts.Count + 1];
            double position = start;
            edges[0] = start;
            for (int i = 0; i < parts.Count; i++)
            {
                double weight = parts[i].Weight > 0 ? parts[i].Weight : 1;
                position += parts[i].Star ? free * (double.IsPositiveInfinity(weights) ? (double.IsPositiveInfinity(weight) ? 1 : 0) : weight / weights) : parts[i].Size;
                edges[i + 1] = (int)Math.Round(position);
            }
            return edges;
        }

        internal static Rectangle Place(UIControl control, Rectangle cell)
        {
            if (control.Margin != null)
                cell = new Rectangle(cell.X + (int)control.Margin.Left, cell.Y + (int)control.Margin.Top, cell.Width - (int)(control.Margin.Left + control.Margin.Right), cell.Height - (int)(control.Margin.Top + control.Margin.Bottom));
            // A grid laid out relative to its cell takes the cell's length whatever its alignment.
            var layout = (control as Grid)?.GridLayout;
            int width = control.HorizontalAlignment == HorizontalAlignment.Stretch || layout?.Horizontal == GridLayout.Mode.Relative ? cell.Width : Math.Min(control.Bounds.Width, cell.Width);
            int height = control.VerticalAlignment == VerticalAlignment.Stretch || layout?.Vertical == GridLayout.Mode.Relative ? cell.Height : Math.Min(control.Bounds.Height, cell.Height);
            int left = control.HorizontalAlignment == HorizontalAlignment.Center ? cell.X + (cell.Width - width) / 2 : control.HorizontalAlignment == HorizontalAlignment.Right ? cell.Right - width : cell.X;
            int top = control.VerticalAlignment == VerticalAlignment.Center ? cell.Y + (cell.Height - height) / 2 : control.VerticalAlignment == VerticalAlignment.Bottom ? cell.Bottom - height : cell.Y;
            return new Rectangle(left, top, width, height);
        }
    }
}
