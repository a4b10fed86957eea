/*
 * Lays out a list of named groups as a scrolling grid of square tiles, and a tap selects one
 * tile's item. Render draws each group's header bar and then its items in FixedColumnCount
 * columns. It also records each drawn tile's screen rectangle in renderedItemBounds, and OnTap
 * hit-tests only those rectangles, so taps match what the latest Render drew. The drawn height
 * goes to the ScrollViewer base as TotalHeight, and ScrollOffset shifts both the drawing and the
 * recorded rectangles.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class GroupFlowLayoutControl : ScrollViewer
    {
        /// <summary>
        /// Items may hold any objects: Render draws a ModelInfo's thumbnail when it has one, and
        /// otherwise the item's ToString text.
        /// </summary>
        public class GroupedFlowGroup
        {
            public string Name { get; set; }
            public bool Extended { get; set; }

            public List<object> Items { get; set; } = new List<object>();
        }

        private object selectedItem = null;
        /// <summary>
        /// Setting SelectedItem always raises SelectedItemChanged, even when the value does not
        /// change.
        /// </summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set 
            {
                selectedItem = value;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected object _itemsSource = null;
        public virtual object ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                // Only a List<GroupedFlowGroup> is laid out; any other source type leaves
                // internalItems empty.
                internalItems = _itemsSource as List<GroupedFlowGroup> ?? new List<GroupedFlowGroup>();
                SelectedItem = null;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedItemChanged = delegate { };
        public event EventHandler ItemTapped = delegate { };
        public event RenderingItemDelegate RenderingItem;
        public event UpdatingItemDelegate UpdatingItem;


        /// <summary>
        /// Must be above zero, because Render divides the width by it and uses it to get each
        /// item's row and column.
        /// </summary>
        public int FixedColumnCount { get; set; } = 3;

        List<GroupedFlowGroup> internalItems = new List<GroupedFlowGroup>();
        /// <summary>
        /// Screen-space rectangle of each tile from the last Render, paired with its item; rebuilt
        /// every frame and read by OnTap.
        /// </summary>
        List<Tuple<Rectangle, object>> renderedItemBounds = new List<Tuple<Rectangle, object>>();

        public GroupFlowLayoutControl()
        {
        }

        public void BringSelectedItemIntoView(UIControl control)
        {
        }

        /// <summary>
        /// Checks every recorded tile, so if rectangles overlapped the last match would win. A tap
        /// outside all tiles leaves the selection unchanged, and the tap is still passed to the
        /// ScrollViewer.
        /// </summary>
        internal override void OnTap(TouchActionEventArgs e)
        {
            foreach (var itemBounds in renderedItemBounds)
            {
                if (itemBounds.Item1.Contains(e.Position))
                {
                    SelectedItem = itemBounds.Item2;
                }
            }

            base.OnTap(e);
        }

        public override void Render(RenderingContext context)
        {
           
            // Cleared first so taps never hit tiles from an older layout, including when the early
            // return below draws nothing.
            renderedItemBounds.Clear();
            context.DrawRectangle(TransformedBounds, Color.Black, Color.Transparent, 1.0f);

            context.PushClip(TransformedBounds);
            // From here on, coordinates are local: the origin is the control's top-left corner,
            // moved by ScrollOffset.
            context.PushTranslation(TransformedBounds.X, TransformedBounds.Y + ScrollOffset);

            // With no width there is nothing to lay out; both pushed states are popped before
            // returning so the context stack stays balanced.
            if (TransformedBounds.Width <= 0)
            {
                context.Pop();
                context.Pop();
                return;
            }

            // Tiles are square because row height equals column width. With a width of 300 and 3
            // columns, each tile is 100 by 100 before the spacing inset.
            int ColumnWidth = TransformedBounds.Width / FixedColumnCount;
            int RowWidth = ColumnWidth;
            int ItemSpacing = UIUtils.ScaleForCurrentDPI(3);
            int ItemRowsDrawn = 0;

            int groupY = 0;
            foreach (var group in internalItems)
            {
                // The header bar spans the full width at the current y and is 45 DPI-scaled units
                // tall; the items start at its bottom.
                var groupBounds = new Rectangle(ItemRowsDrawn, groupY, TransformedBounds.Width, UIUtils.ScaleForCurrentDPI(45));
                context.DrawRectangle(groupBounds, new Color(32, 32, 32), Color.Transparent, 1.0f);
                context.DrawString(group.Name,
                    groupBounds.X + ItemSpacing, groupBounds.Y, groupBounds.Width, groupBounds.Height,
                    Font, Color.White, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);

                groupY = groupBounds.Bottom;

                // Starts with zero height at the header's bottom, so a group with no items adds
                // nothing below its header.
                Rectangle itemBounds = new Rectangle(0, groupY, 0, 0);
                for (int i = 0; i < group.Items.Count; i++)
                {
                    var item = group.Items[i];
                    // Maps the index to a grid cell. With 3 columns, item 4 is in row 1, column 1,
                    // so it sits at x = 1*ColumnWidth and y = groupY + 1*RowWidth.
                    int ItemRowCount = i / FixedColumnCount;
                    int ItemColumnsDrawn = i % FixedColumnCount;
                    int nextControlYDelta = groupY + (ItemRowCount * RowWidth);
                    int nextControlXDelta = ItemColumnsDrawn * ColumnWidth;

                    itemBounds = new Rectangle(nextControlXDelta, nextControlYDelta, ColumnWidth, RowWidth);

                    Rectangle itemDrawBounds = itemBounds;
                    // Shrinks the tile by the spacing on every side, which leaves a gap of twice
                    // the spacing between neighbouring tiles.
                    itemDrawBounds.Inflate(-ItemSpacing, -ItemSpacing);

                    Color BackgroundColor = new Color(24,24,24), ForegroundColor = Color.White;

                    context.DrawRectangle(itemDrawBounds, BackgroundColor, Color.Transparent, 1.0f, Theme.CornerRadius / 2);

                    if (SelectedItem != null && item.Equals(SelectedItem))
                    {
                        context.DrawRectangle(itemDrawBounds, Color.Transparent, Color.Orange, UIUtils.ScaleForCurrentDPI(1), Theme.CornerRadius / 2);
                        ForegroundColor = Color.Orange;
                    }

                    bool DrawText = true;
                    if (item is ModelInfo)
                    {
                        ModelInfo modelInfo = item as ModelInfo;
                        if (modelInfo.Thumbnail != null)
                        {
                            // Scales the thumbnail to the tile width and centres it vertically.
                            // For example, a 200x100 image in a 94-wide tile gives aspect 2,
                            // height 47 and a top offset of (94-47)/2 = 23.5, truncated to 23.
                            float aspect = (float)modelInfo.Thumbnail.Width / (float)modelInfo.Thumbnail.Height;
                            float newHeight = itemDrawBounds.Width / aspect;
                            float centerHeight = (itemDrawBounds.Height - newHeight)*0.5f;
                            Rectangle imageRectangle = new Rectangle(itemDrawBounds.X, itemDrawBounds.Y + (int)centerHeight, itemDrawBounds.Width, (int)newHeight);
                            context.DrawImage(modelInfo.Thumbnail, imageRectangle);
                            DrawText = false;
                        }
                    }

                    // A selected item always shows its text in orange, drawn over its thumbnail if
                    // it has one.
                    if (SelectedItem != null && SelectedItem.Equals(item))
                        DrawText = true;

                    if (DrawText)
                    {
                        context.DrawString(item.ToString(), itemDrawBounds.X + ItemSpacing, itemDrawBounds.Y + ItemSpacing,
                            itemDrawBounds.Width - (ItemSpacing * 2), itemDrawBounds.Height - (ItemSpacing * 2), Font, ForegroundColor,
                            TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                    }

                    // Converts the drawn rectangle back to screen space by adding the control
                    // origin and ScrollOffset, matching the translation pushed above, so it can be
                    // compared with tap positions.
                    var absoluteItemBounds = new Rectangle(itemDrawBounds.X + TransformedBounds.X, (int)(itemDrawBounds.Y + TransformedBounds.Y + ScrollOffset), itemDrawBounds.Width, itemDrawBounds.Height);
                    renderedItemBounds.Add(new Tuple<Rectangle,object>(absoluteItemBounds, item));
                }

                // The next group starts below this group's last tile row; an empty group keeps the
                // header bottom.
                groupY = itemBounds.Bottom;
            }

            // The content height used for scrolling is the bottom of the last group.
            TotalHeight = groupY;

            context.Pop();
            context.Pop();

            base.Render(context);
        }

        public override void Update(float p)
        {
            RefreshItems();
            base.Update(p);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public void RefreshItems()
        {           
        }

        protected override void OnBoundsChanged()
        {
            RefreshItems();
            // A bounds change marks the layout invalid so the next pass uses the new size.
            InvalidateLayout();
        }
    }
}
