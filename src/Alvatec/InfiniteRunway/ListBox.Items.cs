/*
 * Keeps the list's scroll state and draws its visible rows. ScrollRoll exposes ScrollOffset with
 * its sign flipped and stores content height in TotalHeight. RenderItems picks the rows that the
 * offset and bounds put in view and draws each one inside a clip, taking the row from ItemFactory.
 * It then passes each row to RenderCells, which splits it across the columns registered through
 * AddColumn.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The list's rows: where they come from, how far they are scrolled, and drawing those in
    /// view one row height apart.
    /// </summary>
    public partial class ListBox
    {
        /// <summary>
        /// The scroll position as the rows' offset: 0 at the top, negative as the rows move up.
        /// </summary>
        protected class ScrollRoll
        {
            private readonly ListBox list;

            public ScrollRoll(ListBox list)
            {
                this.list = list;
            }

            public float CurrentValue
            {
                // Reads and writes go through the list's ScrollOffset with the sign flipped, e.g.
                // an offset of 120 reads as -120.
                get { return -list.ScrollOffset; }
                set { list.ScrollOffset = -value; }
            }

            public float Destination
            {
                // Jumps straight to the target: the offset is set at once rather than moved toward
                // it.
                set { list.ScrollOffset = -value; }
            }

            public void Update(float contentHeight)
            {
                list.TotalHeight = contentHeight;
            }
        }

        private readonly List<DataGridColumnDefinition> columns = new List<DataGridColumnDefinition>();
        private ListItemFactory itemFactory;
        private ScrollRoll scrollRoll;
        private bool styleApplied;
        protected Dictionary<UIControl, Rectangle> listItemControls = new Dictionary<UIControl, Rectangle>();

        public event Action<object> OnItemSelected;

        protected ListItemFactory ItemFactory
        {
            get { return itemFactory ?? (itemFactory = new ListItemFactory()); }
        }

        protected ScrollRoll roll
        {
            get { return scrollRoll ?? (scrollRoll = new ScrollRoll(this)); }
        }

        /// <summary>
        /// The first row in view.
        /// </summary>
        protected int currentDisplacementIndex
        {
            // Truncates the offset to whole rows: an offset of 95 with 40-pixel rows gives 2; a
            // non-positive height gives 0 instead of dividing.
            get { return itemHeight > 0 ? (int)(ScrollOffset / itemHeight) : 0; }
        }

        protected bool StyleChanged
        {
            get { return !styleApplied; }
        }

        /// <summary>
        /// Takes the theme's list background.
        /// </summary>
        protected void ApplyStyle()
        {
            Background = Theme.TransparentListBackground;
            styleApplied = true;
        }

        /// <summary>
        /// Shows the rows in columns: each row's cell texts side by side, columns of a fixed
        /// width taking it and the others sharing the rest.
        /// </summary>
        public void AddColumn(DataGridColumnDefinition column)
        {
            // Contains uses the column's equality, so adding the same definition twice keeps one
            // entry.
            if (!columns.Contains(column))
                columns.Add(column);
        }

        internal void AddColumn(DataGridColumnDefinition column, DataGrid grid)
        {
            AddColumn(column);
            if (column is DataGridTextColumn textColumn)
                textColumn.Owner = grid;
        }

        private void RenderCells(RenderingContext context, object item, Rectangle itemBounds)
        {
            // The first pass sums fixed widths and counts star columns; star columns then split
            // what is left evenly.
            int fixedWidth = 0, shared = 0;
            foreach (var column in columns)
            {
                fixedWidth += column.HasStar ? 0 : column.Width;
                shared += column.HasStar ? 1 : 0;
            }
            int x = itemBounds.X;
            int font = UIUtils.GetFontForCurrentDpi(Theme.DefaultFontFamily, Theme.TextSizes.Normal);
            for (int i = 0; i < columns.Count; i++)
            {
                var column = columns[i];
                // With a 400-wide row, one 100-wide column and two star columns, each star column
                // gets (400 - 100) / 2 = 150; integer division drops any remainder.
                int width = column.HasStar ? (itemBounds.Width - fixedWidth) / shared : column.Width;
                string text = column.GetText(item);
                var cell = new Rectangle(x, itemBounds.Y, width, itemBounds.Height);
                // A text column that reports it drew the cell itself suppresses the default
                // left-aligned, vertically centred white text.
                if (!(column is DataGridTextColumn textColumn && textColumn.RenderCell(context, item, text, itemBounds, i, cell, Color.White)))
                    context.DrawString(text, x, itemBounds.Y, width, itemBounds.Height, font, Color.White, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                x += width;
            }
        }

        private void RenderItems(RenderingContext context)
        {
            if (itemHeight <= 0)
                return;
            // TotalHeight is recomputed from the row count on every draw, replacing whatever
            // ScrollRoll.Update stored.
            TotalHeight = ItemCount * itemHeight;
            FirstVisibleIndex = currentDisplacementIndex;
            // With offset 95, 40-pixel rows and 200-pixel bounds, rows 2 through (95 + 200) / 40 =
            // 7 are drawn, capped at the last row; row 2 starts 80 - 95 = -15 pixels from the top.
            LastVisibleIndex = Math.Min(ItemCount - 1, (int)((ScrollOffset + Bounds.Height) / itemHeight));
            // The clip keeps the partly scrolled first and last rows inside the bounds, and Pop
            // must follow the loop.
            context.PushClip(Bounds);
            for (int i = FirstVisibleIndex; i <= LastVisibleIndex; i++)
            {
                var itemBounds = new Rectangle(Bounds.X, Bounds.Y + i * itemHeight - (int)ScrollOffset, Bounds.Width, itemHeight);
                RenderItem(context, i, ItemFactory.GetItem(i), itemBounds, Color.White);
                RenderCells(context, ItemFactory.GetItem(i), itemBounds);
            }
            context.Pop();
        }
    }
}
