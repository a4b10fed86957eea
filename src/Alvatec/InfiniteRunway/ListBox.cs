/*
 * A scrollable list built on ScrollViewer. UpdateSource copies ItemsSource into ItemFactory and
 * internalList, and Render calls it on every frame, so changes to the source list appear on the
 * next frame. Selection is an index into the factory's items, and SelectedItem maps that index
 * through internalList. A tap turns its Y position, corrected by the scroll offset, into a row
 * index. While focused, Render keeps the selection in view; RenderItem draws the optional row
 * backgrounds, positions per-row controls and then raises RenderingItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    #region ListBox
    public partial class ListBox : ScrollViewer
    {
        public event EventHandler SelectedIndexChanged;
        public event EventHandler ItemTapped;

        public event RenderingItemDelegate RenderingItem;
        private UpdatingItemDelegate updatingItemTemplateCallback;

        /// <summary>
        /// Handlers are kept in a private delegate that the ItemCount setter calls once per item.
        /// </summary>
        public event UpdatingItemDelegate UpdatingItem
        {
            add { updatingItemTemplateCallback += value; }
            remove { updatingItemTemplateCallback -= value; }
        }

        protected object _itemsSource;
        private int itemHeight;
        /// <summary>
        /// -1 means no selection; the SelectedIndex setter accepts values from -1 to ItemCount - 1.
        /// </summary>
        private int _selectedIndex = -1;
        private bool alternatingBackgroundVisible = false;
        private bool separatorLinesHidden = false;

        /// <summary>
        /// Gets or sets the number of pixels separator lines are inset from the left side.  Default value is 0.
        /// </summary>
        public int SeparatorLineInset;

        /// <summary>
        /// If the ListBox is using "Virtualization" this will contain the index of the first item actually visible in its ScrollViewer.
        /// It can be useful when skipping RenderingItem or UpdatingItem events for non-visible rows to improve performance.
        /// </summary>
        protected int FirstVisibleIndex = 0;

        /// <summary>
        /// If the ListBox is using "Virtualization" this will contain the index of the last item actually visible in its ScrollViewer.
        /// It can be useful when skipping RenderingItem or UpdatingItem events for non-visible rows to improve performance.
        /// </summary>
        protected int LastVisibleIndex = 0;

        /// <summary>
        /// Contains a copy of the data source elements.  Used for setting selected item value.
        /// </summary>
        protected List<object> internalList;

        #region Properties

        public virtual object ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                // An existing index is kept even if the new source is shorter, because
                // SelectedItem bounds-checks it. With nothing selected, OnItemSelected fires with
                // null before the new source is copied.
                _itemsSource = value;
                oldSelectedIndex = SelectedIndex;

                if (SelectedIndex == -1)
                {
                    if (OnItemSelected != null)
                        OnItemSelected(SelectedItem);
                }

                UpdateSource();
            }
        }

        /// <summary>
        /// While false, a new selection does not scroll the list to it.
        /// </summary>
        public bool TrackSelectedItem { get; set; } = true;

        /// <summary>
        /// The setter does not resize the scroll range; the ItemCount setter and
        /// BringSelectedItemIntoView read the height when they run.
        /// </summary>
        public int ItemHeight
        {
            get { return itemHeight; }
            set
            {
                itemHeight = value;
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Out-of-range values are ignored rather than clamped. With 4 items, 4 and -2
                // change nothing, while -1 clears the selection. The range check uses
                // ItemFactory.Count.
                if (_selectedIndex == value)
                    return;

                if (value >= ItemFactory.Count || value < -1)
                    return;

                _selectedIndex = value;
                oldSelectedIndex = _selectedIndex;

                if (_selectedIndex != -1 && TrackSelectedItem)
                {
                    BringSelectedItemIntoView();
                }

                // SelectedIndexChanged is raised with null event args, then OnItemSelected
                // receives the newly selected item.
                SelectedIndexChanged?.Invoke(this, null);
                OnItemSelected?.Invoke(SelectedItem);
            }
        }

        public object SelectedItem
        {
            get { return _selectedIndex >= 0 && internalList != null && _selectedIndex < internalList.Count ? internalList[_selectedIndex] : null; }
            set
            {
                if (internalList == null)
                    return;

                // IndexOf uses Equals and takes the first match. A value not in the list, or a
                // list not built yet, leaves the selection unchanged.
                int index = internalList.IndexOf(value);
                if (index == -1)
                    return;

                SelectedIndex = index;
            }
        }

        public bool ShowAlternatingBackground
        {
            set { alternatingBackgroundVisible = value; }
        }

        public bool HideSeparatorLines
        {
            set { separatorLinesHidden = value; }
        }
        #endregion

        #region BringSelectedItemIntoView
        /// <summary>
        /// Returns without scrolling when all rows fit. Moving down, it scrolls only if the row's
        /// bottom would pass bounds.Bottom; for example, itemHeight 50, bounds height 300 and index
        /// 8 give a roll of -(450 - 300) = -150. Moving up, it aligns the row's top with the view's
        /// top.
        /// </summary>
        public void BringSelectedItemIntoView()
        {
            int ht = ItemCount * itemHeight; 
            roll.Update(ht);
            if (ht < bounds.Height)
                return;

            var index = SelectedIndex;

            if (index > currentDisplacementIndex)
            {
                if (((index + 1) * itemHeight) - Math.Abs(roll.CurrentValue) > bounds.Bottom)
                    roll.CurrentValue = -(((index + 1) * itemHeight) - bounds.Height);
            }
            else if (index < currentDisplacementIndex)
            {
                if ((index * itemHeight) - Math.Abs(roll.CurrentValue) < bounds.Y)
                    roll.CurrentValue = -(index * itemHeight);
            }
        }
        #endregion

        #region ListBox
        public ListBox()
        {
            SeparatorLineInset = 0;
        }
        #endregion

        #region UpdateSource
        protected void UpdateSource()
        {
            // A source implementing IFactoryItemSupplier fills the factory itself and leaves
            // internalList empty, so SelectedItem stays null for it. A List<int> is not an
            // IEnumerable<object> because covariance excludes value types, so such a list yields
            // no items.
            ItemFactory.Clear();
            internalList = new List<object>();

			if (_itemsSource is IFactoryItemSupplier)
				((IFactoryItemSupplier)_itemsSource).SupplyItems(ItemFactory);
            else if(_itemsSource is IEnumerable<object>)
            {
                foreach (var item in (IEnumerable<object>)_itemsSource)
                {
                    ItemFactory.SupplyItem(item);
                    internalList.Add(item);
                }
            }
        }
        #endregion

        #region Render
        protected override void RenderFocusedOutline(RenderingContext context)
        {
            if (!IsFocused)
                return;
        }

        public override void SetFocus()
        {
            base.SetFocus();

            // After the base focus, the selected row is scrolled into view.
            BringSelectedItemIntoView();
        }

        public override void Render(RenderingContext context)
        {
            if (StyleChanged)
            {
                ApplyStyle();
            }

            // The source is re-read every frame before drawing.
            UpdateSource();

            if (IsFocused)
            {
                // While focused, keeps two rows above and below the selection in view; topIndex
                // is kept at zero or above so the offset never turns positive.
                var topIndex      = Math.Max(0, SelectedIndex - 2);
                var bottomIndex   = SelectedIndex + 2;
                // For example, with SelectedIndex 10, ItemHeight 40 and bounds.Bottom 400,
                // bottomIndex is 12 and bottomPixels is 480 - 400 = 80, so the roll becomes -80.
                var bottomPixels  = (bottomIndex * ItemHeight) - bounds.Bottom;

                  // The top check runs first, and both the current value and the destination are
                  // set to the same offset.
                  if (topIndex * ItemHeight < bounds.Y)
                  {
                      roll.CurrentValue = -(topIndex * ItemHeight);
                      roll.Destination  = roll.CurrentValue;
                  }
                   else if (bottomPixels > 0)
                  {
                      roll.CurrentValue = -bottomPixels;
                      roll.Destination  = -bottomPixels;
                  }
            }

            // The base is drawn first so the rows appear over it.
            base.Render(context);
            RenderItems(context);
        }

        protected virtual void RenderItem(RenderingContext context, int yIndex, object item, Rectangle itemBounds, Color foregroundColor)
        {
            // With alternating backgrounds on, even rows get a translucent grey, the selected row
            // gets its own colour whatever its parity, and other odd rows get nothing. Each fill
            // spans the list's width.
            if (alternatingBackgroundVisible)
            {
                if (yIndex % 2 == 0)
                {
                    if (yIndex == SelectedIndex)
                        context.DrawRectangle(new Rectangle(itemBounds.X, itemBounds.Y, bounds.Width, itemHeight), new Color((byte)0xE2, (byte)0xE0, (byte)0xEC));
                    else
                        context.DrawRectangle(new Rectangle(itemBounds.X, itemBounds.Y, bounds.Width, itemHeight), new Color((byte)0xE1, (byte)0xE1, (byte)0xE1, (byte)0x80));
                }
                else if(yIndex == SelectedIndex)
                    context.DrawRectangle(new Rectangle(itemBounds.X, itemBounds.Y, bounds.Width, itemHeight), new Color((byte)0xE2, (byte)0xE0, (byte)0xEC));
            }


            // Each control goes to its stored rectangle moved down by the row's Y. An exact Image
            // type, not a subclass, is instead forced to 35x35 and centred vertically; for a row
            // at Y 200 with height 60 and stored Y 0, the image lands at Y 200 + 30 - 17 = 213.
            foreach (KeyValuePair<UIControl, Rectangle> kvp in listItemControls)
            {
                if(kvp.Key!=null)
                    kvp.Key.Bounds = new Rectangle(kvp.Value.X, kvp.Value.Y + itemBounds.Y, kvp.Value.Width, kvp.Value.Height);
                
                 if(kvp.Key!=null && kvp.Key.GetType()==typeof(Image)){
                     int initSize = (35);
                     ((Image)kvp.Key).Bounds = new Rectangle(kvp.Value.X, kvp.Value.Y + itemBounds.Y+itemBounds.Height/2-initSize/2, initSize, initSize);
                }
                
                if(kvp.Key!=null)
                    kvp.Key.Render(context);
            }
                
            
            // Raised last, so handlers draw over the row background and controls.
            RenderingItem?.Invoke(this, context, item, itemBounds, foregroundColor, yIndex);
        }
        #endregion

        #region OnTap
        internal override void OnTap(TouchActionEventArgs e)
        {
            base.OnTap(e);

            if (itemHeight <= 0)
                return;

            // The roll is negative when the list is scrolled, so subtracting it adds the scrolled
            // distance. For example, Bounds.Y 100, roll -120, tap at y 250 and itemHeight 50 give
            // offset 270, which is row 5.
            var offset = e.Position.Y - Bounds.Y - roll.CurrentValue;
            if (offset < 0)
                return;

            int yIndex = (int)(offset / itemHeight);
            if (yIndex >= ItemCount)
                return;

            int newSelectedIndex = yIndex;

            // Tapping the row that is already selected raises neither SelectedIndexChanged nor
            // ItemTapped.
            if (newSelectedIndex == SelectedIndex)
                return;

            SelectedIndex = newSelectedIndex;

            ItemTapped?.Invoke(this, null);
        }
        #endregion

        private int oldSelectedIndex = -1;

        #region Update
        public override void Update(float p)
        {
            base.Update(p);
        }
        #endregion

        #region ItemCount
        public int ItemCount
        {
            get { return ItemFactory.Count; }
            set
            {
                // Grows the factory, resizes the scroll range, then calls the update callback for
                // each item.
                ItemFactory.Enlarge(value);

                roll.Update(value * itemHeight);

                // The callback runs for every item after enlarging, not only the new ones, and
                // always receives 0 as its first argument.
                for (int i = 0; i < ItemCount; i++)
                {
                    if (updatingItemTemplateCallback != null)
                        updatingItemTemplateCallback(0, ItemFactory.GetItem(i));
                }
            }
        }
        #endregion
    }
    #endregion
}
