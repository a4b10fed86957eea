/*
 * Provides a scrollable list that draws rows through RenderingItem and updates the visible rows
 * through UpdatingItem, with fixed or variable row heights. When itemHeights is set, it holds
 * cumulative row bottoms rather than per-row heights. UpdateSource takes the last value as the
 * content height, and Render places each row's bottom at OffsetY plus that entry. Setting
 * ItemHeights alone does not recompute the height; assigning ItemsSource reruns the size and
 * length checks. Render records FirstVisibleIndex and LastVisibleIndex, and Update uses them to
 * choose which items receive UpdatingItem.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public partial class ResizableListBox : ScrollViewer {
        ResizableUpdatingItemDelegate udpatingItem;
        protected object _itemsSource;
        /// <summary>
        /// Holds cumulative row bottoms. ItemCount fills it as (i+1)*LineHeight; with LineHeight 40
        /// that gives 40, 80, 120.
        /// </summary>
        int[] itemHeights;
        int _selectedIndex;
        bool showAlternatingBackground;
        bool hideSeparatorLines;
        public int SeparatorLineInset;

        protected int FirstVisibleIndex;
        protected int LastVisibleIndex;
        int itemCount;

        public event EventHandler SelectedIndexChanged;
        public event EventHandler ItemTapped;
        public event ResizableRenderingItemDelegate RenderingItem;
        public event ResizableUpdatingItemDelegate UpdatingItem;

        public virtual object ItemsSource {
            set {
                var listEnumerator = value as IEnumerable<object>;
                // Any IEnumerable<object> is copied into a new list. Anything else leaves
                // internalList null, which gives the control a height of zero.
                internalList = (listEnumerator != null)
                    ? new List<object>(listEnumerator)
                    : value as List<object>;
                UpdateSource();
            }
        }

        public int[] ItemHeights {
            set {
                itemHeights = value;
            }
        }

        public int SelectedIndex {
            set {
                // The event fires only on an actual change, with a null sender.
                if (_selectedIndex != value) {
                    _selectedIndex = value;
                    if (SelectedIndexChanged != null) {
                        SelectedIndexChanged(null, EventArgs.Empty);;
                    }
                }
            }
        }
        protected List<object> internalList;
        public bool ShowAlternatingBackground {
            set {
                showAlternatingBackground = value;
            }
        }

        public bool HideSeparatorLines {
            set {
                hideSeparatorLines = value;
            }
        }


        public ResizableListBox () {
            UpdateSource();
        }
        protected void UpdateSource()
        {
            if (internalList == null)
            {
                Height = 0;
                TotalHeight = 0;
                return;
            }
            // Throws when the heights were supplied for a different number of items, for example 3
            // items with 4 heights.
            if (itemHeights != null && internalList.Count != itemHeights.Length)
            {
                throw new InvalidOperationException(
                    $"The length of `Items` and `ItemHeights` must be the same in a `ListBox` control. {internalList.Count} != {itemHeights.Length}");
            }
			// With no heights, 5 items at LineHeight 40 give a Height of 200. With heights {40,
			// 100, 130}, Height is 130.
			Height = Math.Max(0, internalList == null ? 0 : (itemHeights != null && itemHeights.Length > 0 ? itemHeights[itemHeights.Length - 1] : internalList.Count * LineHeight));
            TotalHeight = Height;
        }

        protected override void RenderFocusedOutline(Alvatec.Framework.RenderingContext context)
        {
            context.DrawRectangle(Bounds, Color.Transparent, Color.White.WithOpacity(0.45f), 2);
        }

        public override void SetFocus()
        {
            base.SetFocus();
            FocusedControl = this;
        }
        
        public override void Render (Alvatec.Framework.RenderingContext context) {
			if (internalList == null) {
				return;
			}
            context.PushClip(ScreenBounds);
			context.DrawRectangle(ScreenBounds, BackgroundColor);
            
            int screenBottom = ScreenBounds.Bottom;
            int yOffset = OffsetY;
            int startY = yOffset;
            
            var itemCount = internalList.Count;
            // Rows are walked from the first item on every frame. Drawing stops once a row would
            // start at or below the visible bottom.
            for (int i = 0; i < itemCount; i++) {
                if (FirstVisibleIndex == 0)
                {
                    FirstVisibleIndex = i;
                }
                LastVisibleIndex = i;
                
                if (startY >= screenBottom) {
                    break;
                }
                // Without heights, every row is LineHeight tall. With heights, the bottom is
                // measured from OffsetY, so startY must already equal the previous row's bottom.
                int endY = (itemHeights == null)
                    ? (startY + LineHeight)
                    : (yOffset + itemHeights[i]);
                // Rows that end above the top edge are not drawn, but they still advance startY
                // and push FirstVisibleIndex past them.
                if (endY > ScreenBounds.Top) {
                    var lineBounds = new Rectangle(
                        ScreenBounds.Left,
                        startY,
                        (int)Math.Max(Width, internalList == null ? 0 : LineWidth),
                        endY - startY);
                    if (_selectedIndex == i) {
						context.DrawRectangle(lineBounds, SecondaryColor.WithAlpha(70));
                    }
                    if (showAlternatingBackground && i % 2 == 0) {
                        context.DrawRectangle(lineBounds, RenderingForeground.WithOpacity(0.05f));
                    }
                    RenderItem(context, i, internalList[i], lineBounds, RenderingForeground);

                    if (!hideSeparatorLines) {
                        context.DrawRectangle(new Rectangle(0, lineBounds.Bottom, lineBounds.Width, 1), RenderingForeground.WithAlpha(0x10));
                    }
                    // startY also advances for items that are skipped above the top edge.
                    startY = endY;
                }
                else {
                    FirstVisibleIndex = i + 1;
                    startY = endY;
                }
            }
            context.Pop();
            base.Render(context);

            // Keeps FirstVisibleIndex below LastVisibleIndex and clamps it at zero.
            if (FirstVisibleIndex >= LastVisibleIndex)
            {
                FirstVisibleIndex = Math.Max(0, LastVisibleIndex - 1);
            }
        }

        protected virtual void RenderItem (Alvatec.Framework.RenderingContext context, int yIndex, object item, Rectangle itemBounds, Color foregroundColor) {
            if (RenderingItem != null) {
                RenderingItem(this, context, item, itemBounds, foregroundColor, yIndex);
            }
        }

        public override void Update (float p) {
            // ItemTapped fires on the frame the finger goes down, detected by comparing FingerDown
            // before and after base.Update.
            bool wasNotPressed = !FingerDown;
            base.Update(p);
            
            if (ItemTapped != null && IsVisible && wasNotPressed && FingerDown == true) {
                ItemTapped(null, EventArgs.Empty);
            }
            if (UpdatingItem != null && IsVisible && internalList != null) {
                // Widens the range by one row above. The end is the number of LineHeight rows
                // needed to cover Height past the scroll offset, rounded up and capped at the item
                // count. For example, with OffsetY -100, Height 200 and LineHeight 40, a first
                // index of 3 drops to 2. Then (100+200+39)/40 becomes 8, so rows 2 to 9 update.
                if (FirstVisibleIndex > 0) {
                    FirstVisibleIndex--;
                }
                LastVisibleIndex = Math.Min(internalList.Count, (int)Math.Max(0, (-OffsetY + Height + LineHeight - 1) / LineHeight) + FirstVisibleIndex);
                for (int i = FirstVisibleIndex; i < LastVisibleIndex; i++) {
                    UpdatingItem(p, internalList[i]);
                }
            }
        }

        public int ItemCount
        {
            set
            {
                itemCount = value;
                // Heights are regenerated as uniform cumulative bottoms only when the array is
                // missing or too short; a longer existing array is kept.
                if (itemHeights == null || itemHeights.Length < value)
                {
                    itemHeights = new int[value];
                    for (int i = 0; i < value; i++)
                        itemHeights[i] = (i + 1) * LineHeight;
                }
            }
        }
    }
}
