/*
 * Displays a vertically scrolling list in which group header rows and ordinary rows share one flat
 * list but are drawn at different heights. Assigning ItemsSource copies its entries into
 * internalList, which every other member reads. Update recomputes TotalHeight from that list each
 * frame, and Render lays the rows out from the top of the bounds shifted by ScrollOffset. OnTap
 * maps a touch back to a row by summing the same heights, and while rows scroll, the header of the
 * group under the top edge is drawn pinned over the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    public class GroupedListBox : ScrollViewer
    {
        /// <summary>
        /// Kept exactly as assigned; UpdateSource reads it only as a List&lt;ListItem&gt;.
        /// </summary>
        protected object _itemsSource;
        private int _selectedIndex = 0;
        /// <summary>
        /// Font handle used only for the pinned header text.
        /// </summary>
        private int GroupHeaderFont;
        /// <summary>
        /// One row. Item is the payload; when IsGroupHeader is set, the row is drawn
        /// GroupItemHeight tall in the header colour, and its Item is read as the header string.
        /// </summary>
        public struct ListItem
        {
            public object Item;
            public bool IsGroupHeader;
        }

        public virtual object ItemsSource
        {
            get
            {
                return _itemsSource;
            }
            // Refills internalList and then raises SelectedIndexChanged even though SelectedIndex
            // is left unchanged, so listeners re-read the item at the same index in the new data.
            set
            {
                _itemsSource = value;
                UpdateSource();
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedIndexChanged = delegate { };
        public event EventHandler ItemTapped = delegate { };
        /// <summary>
        /// Flat copy of the source. Its indexes are the ones used by SelectedIndex, the
        /// visible-range fields and RenderingItem.
        /// </summary>
        protected List<ListItem> internalList = new List<ListItem>();
        /// <summary>
        /// Set by Render to the first and last rows that intersect the bounds, or to -1 when none
        /// do.
        /// </summary>
        protected int FirstVisibleIndex = 0;
        protected int LastVisibleIndex = 0;

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                // Any index outside internalList, including every value while the list is empty,
                // is stored as -1 and raises no SelectedIndexChanged.
                if(value < 0 || value >= internalList.Count)
                {
                    _selectedIndex = -1;
                    return;
                }
                _selectedIndex = value;
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get
            {
                if (SelectedIndex >= 0 && SelectedIndex < internalList.Count)
                    return internalList[SelectedIndex].Item;

                else
                    return null;
            }
            set
            {
                if (value == null)
                {
                    SelectedIndex = -1;
                }
                else
                {
                    // Compares by reference and does not stop at the first hit, so when the same
                    // object occurs more than once, the last occurrence is selected. An object not
                    // in the list leaves the selection as it was.
                    for (int i = 0; i < internalList.Count; i++)
                    {
                        if (internalList[i].Item == value)
                        {
                            SelectedIndex = i;
                        }
                    }
                }

                // Scrolling is queued on the Dispatcher instead of being run immediately.
                Dispatcher.BeginInvoke((System.Action)(() =>
                {
                    BringSelectedItemIntoView();
                }), 10);
            }
        }

        public bool ShowAlternatingBackground { get; set; }

        public bool HideSeparatorLines { get; set; }


        public int ListItemHeight { get; set; }
        public int GroupItemHeight { get; set; }
        public GroupedListBox()
        {
            // Rows and headers are sized for the current DPI; Render, Update and OnTap all rely on
            // these two heights.
            ListItemHeight = UIUtils.ScaleForCurrentDPI(65);
            GroupItemHeight = UIUtils.ScaleForCurrentDPI(35);
            GroupHeaderFont = UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Normal);
            // The list is still empty here, so the setter stores -1.
            SelectedIndex = 0;
        }


        protected void UpdateSource()
        {
            internalList.Clear();
            if (ItemsSource != null)
            {
                // Entries are copied one by one, so later changes to the source list are not seen
                // until UpdateSource runs again.
                List<ListItem> temp = ItemsSource as List<ListItem>;
                foreach (ListItem item in temp)
                {
                    internalList.Add(item);
                }
            }
        }

        /// <summary>
        /// Brings the selected item into view.
        /// </summary>
        public void BringSelectedItemIntoView()
        {
            //Calculate the total Height for group items.  Group items will be
            //GroupItemHeight, while normal items will be ListItemHeight.
            if (TotalHeight > TransformedBounds.Height)
            {
                // Only scrolls when the content is taller than the viewport. The negative offset
                // is built from the number of headers before the selection, counted from -1, and
                // the remaining rows before it.
                int numGroupHeaders = -1;
                for (int i = 0; i < SelectedIndex; i++)
                {
                    if (internalList[i].IsGroupHeader)
                        numGroupHeaders++;
                }

                ScrollOffset = -(GroupItemHeight * numGroupHeaders) - (ListItemHeight * (SelectedIndex - 1 - numGroupHeaders));
            }
        }

        public event GroupedRenderingItemDelegate RenderingItem;
        public override void Render(RenderingContext context)
        {
            if (internalList != null)
            {
                // Adding ScrollOffset shifts every row; a negative offset, as
                // BringSelectedItemIntoView sets, moves rows above the bounds. Those rows fail the
                // intersection test but still advance top.
                int top = TransformedBounds.Y + (int)ScrollOffset;

                int index = 0;
                FirstVisibleIndex = -1;
                LastVisibleIndex = -1;
                Rectangle groupHeaderRectangle = new Rectangle(TransformedBounds.X, TransformedBounds.Top, TransformedBounds.Width, GroupItemHeight);
                string GroupHeaderString = string.Empty;
                // The pinned header starts as the first row's text when that row is a header; rows
                // overlapping the header strip further down may replace it.
                if (internalList.Any() && internalList[0].IsGroupHeader)
                {
                    GroupHeaderString = internalList[0].Item as string;
                }
                // Clipping keeps partly visible rows inside the bounds; the matching Pop comes
                // after the pinned header is drawn.
                context.PushClip(TransformedBounds);
                
                foreach (var item in internalList)
                {
                    int itemHeight = ListItemHeight;
                    if (item.IsGroupHeader == true)
                        itemHeight = GroupItemHeight;

                    Rectangle itemBounds = new Rectangle(TransformedBounds.X, top,
                                                  TransformedBounds.Width, itemHeight);

                    if (itemBounds.Intersects(TransformedBounds))
                    {
                        if (FirstVisibleIndex < 0)
                        {
                            FirstVisibleIndex = index;
                        }
                        //Draw Alternating BG
                        if (ShowAlternatingBackground && (index - 1) % 2 == 0)
                        {
                            // Shades rows with an odd index: for index 1, 3 and 5, (index - 1) % 2
                            // is 0, while for index 0 C# yields -1, so the first row is never
                            // shaded.
                            context.DrawRectangle(itemBounds, Theme.TransparentListBackground,
                                                  Color.Transparent);
                        }
                        //Draw separator lines.
                        if (index + 1 != internalList.Count && index != 0 && !HideSeparatorLines &&
                            !internalList[index + 1].IsGroupHeader && !internalList[index].IsGroupHeader)
                        {
                            // The separator runs along the bottom edge of a row, only between two
                            // ordinary rows, and never after the first or the last row.
                            context.DrawLine(new Vector2(46, top + itemHeight),
                                new Vector2(TransformedBounds.X + TransformedBounds.Width,
                                    top + itemHeight), Color.Gray, 0.5f);
                        }
                        if (item.IsGroupHeader == true)
                        {
                            context.DrawRectangle(itemBounds, Theme.LightBlueColor, Color.Transparent);
                        }
                        //if we have intersected the top of the actual rectangle(array-list-box),
                        //we want to draw the background as the previous group header...

                        if (itemBounds.Intersects(groupHeaderRectangle))
                        {
                            // This uses a position (25 px) relative to the top of the list bounds.
                            if (item.IsGroupHeader && itemBounds.Y - TransformedBounds.Y <= 25)
                            {
                                // A header whose top lies no more than 25 px below the list top
                                // takes over the pinned text.
                                GroupHeaderString = item.Item as string;
                            }
                            else
                            {
                                // Otherwise the nearest header above this row is searched
                                // backwards. The loop condition stays true as i decreases, so the
                                // loop ends only through its breaks: at the first header found, or
                                // once i passes 0.
                                for (int i = (index - 1); i < internalList.Count; i--)
                                {
                                    if (i < 0)
                                        break;

                                    if (internalList[i].IsGroupHeader == true)
                                    {
                                        GroupHeaderString = internalList[i].Item as string;
                                        break;
                                    }
                                }
                            }
                        }
                        Color color = Color.White;

                        // The selected row is drawn in orange and all others in white; a
                        // RenderingItem handler receives this colour and the row index.
                        if (SelectedIndex == index)
                        {
                            color = Theme.OrangeColor;
                        }

                        // Subscribing to RenderingItem replaces RenderItem for every row, headers
                        // included.
                        if (RenderingItem != null)
                        {
                            RenderingItem(this, context, item.Item, itemBounds, color, index);
                        }
                        else
                        {
                            RenderItem(context, top, item.Item, itemBounds, color);
                        }

                        LastVisibleIndex = index;
                    }

                    // top advances for every row, visible or not, so positions stay consistent
                    // with TotalHeight and OnTap.
                    top += itemHeight;
                    index++;
                }

                // Floating group header drawn over the top of the list; a list of plain rows has
                // no group to pin over its first row.
                if (internalList.Any(x => x.IsGroupHeader))
                {
                    // The header text is centred vertically in a strip GroupItemHeight tall and
                    // indented by six DPI-scaled pixels.
                    Vector2 groupHeaderSize = context.MeasureString(GroupHeaderFont, GroupHeaderString);
                    context.DrawRectangle(groupHeaderRectangle, Theme.LightBlueColor, Color.Transparent);
                    context.DrawString(GroupHeaderString, groupHeaderRectangle.Left + UIUtils.ScaleForCurrentDPI(6),
                        (int)(groupHeaderRectangle.Y + (groupHeaderRectangle.Height - groupHeaderSize.Y) / 2), GroupHeaderFont, Color.White);
                }


                context.Pop();
            }

            // Runs after the clip is popped, so the base drawing is not limited to the row clip.
            base.Render(context);
        }


        protected virtual void RenderItem(RenderingContext context, int yIndex,
           object item, Rectangle itemBounds, Color foregroundColor)
        {
            // yIndex is the row's top, and the text is centred in ListItemHeight: for a 65 px row
            // and text 25 px high, it is drawn at top + 20.
            string value = item.ToString();
            if (String.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }

            Vector2 totalSize = context.MeasureString(Font, value);

            Rectangle drawingBounds = new Rectangle();
            drawingBounds.X = TransformedBounds.X;
            drawingBounds.Y = (int)(yIndex + (ListItemHeight - totalSize.Y) / 2);

            context.DrawString(value, drawingBounds.X, drawingBounds.Y, Font, foregroundColor);
        }

        public override void Update(float p)
        {
            if (internalList != null)
            {
                int checkCount = internalList.Where(x => x.IsGroupHeader == true).Count();
                // Recomputed every frame so the scroll extent follows list changes. For example,
                // two headers and five rows at 35 and 65 px give 70 + 325 = 395.
                TotalHeight = (checkCount * GroupItemHeight) + ((internalList.Count - checkCount) * ListItemHeight);
            }
            base.Update(p);
        }

        internal override void OnTap(TouchActionEventArgs e)
        {
            // Converts the touch into an offset from the top of the content by undoing the scroll.
            float yIndex = (int)e.Position.Y - TransformedBounds.Y - ScrollOffset;

            if (yIndex < (int)TotalHeight)
            {
                int localindex = 0;
                // Walks row tops until the running height reaches the touch offset, then selects
                // the row before. With 65 px rows and no headers, a touch at 100 stops at i = 2
                // (total 130) and selects row 1, which spans 65 to 130.
                for (int i = 0; i <= internalList.Count; i++)
                {
                    if (localindex >= yIndex)
                    {
                        SelectedIndex = i - 1;
                        // ItemTapped fires only after the selection has been updated.
                        ItemTapped(this, EventArgs.Empty);
                        break;
                    }
                    else if (internalList[i].IsGroupHeader == true)
                    {
                        localindex += GroupItemHeight;
                    }
                    else
                    {
                        localindex += ListItemHeight;
                    }
                }
            }
            base.OnTap(e);
        }
    }
}
