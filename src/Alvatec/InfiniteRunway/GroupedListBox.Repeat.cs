/*
 * A vertically scrolling list whose internal rows are either group headers or child items.
 * ItemsSource stores a new non-null source and calls UpdateSource. SelectedItem resolves to an
 * index through SelectedIndex, which raises SelectedIndexChanged and calls
 * BringSelectedItemIntoView. RenderItem hands drawing to RenderingItem subscribers. OnTap maps a
 * tap's Y position to a row, then to a child-only index, and raises ItemTapped on every tap; the
 * larger of the child and group heights serves as a uniform row stride.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Alvatec.Assets;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class GroupedListBox : ScrollViewer
	{
		#region Selection events
		public event EventHandler SelectedIndexChanged;
		public event EventHandler ItemTapped;
		public event GroupedRenderingItemDelegate RenderingItem;
		#endregion

		#region Fields
		protected object _itemsSource;

		private int _selectedIndex = -1;
		private bool hideSeparatorLines;

        private bool _useAlternatingBackground;

		private int _itemHeight;
		private int _groupItemHeight;

		private int GroupHeaderFont;

		protected int FirstVisibleIndex;
		protected int LastVisibleIndex;

		protected List<ListItem> internalList;
		#endregion

		#region ItemsSource
		public virtual object ItemsSource
		{
			set
			{
				if ( value == null )
					return;

				// The comparison is by reference, so assigning the same collection again, even
				// after its contents change, does not call UpdateSource.
				if (_itemsSource != value) 
				{
					_itemsSource = value;

					UpdateSource();
				}
			}
		}
		#endregion

		#region Index/Item properties
		public int SelectedIndex
		{
			set
			{
				if (_selectedIndex != value)
				{
					_selectedIndex = value;

					// Any negative value becomes -1; setting -5 while -1 is stored still passes
					// the inequality test, so SelectedIndexChanged fires although the index stays
					// -1.
					if ( _selectedIndex < 0 ) {
						_selectedIndex = -1;
					}

					if (SelectedIndexChanged != null)
						SelectedIndexChanged(this, new EventArgs());

					BringSelectedItemIntoView();
				}
			}
		}

		public object SelectedItem
		{
			set
			{
				int index = 0;
				if (_itemsSource == null)
					return;
				// Matching is by reference and counts positions in ItemsSource, not internalList;
				// an item that is not found leaves the selection unchanged.
				foreach (object item in (IEnumerable)_itemsSource)
				{
					if (ReferenceEquals(item, value))
					{
						SelectedIndex = index;
						break;
					}
					index++;
				}
			}
		}
		#endregion

		// Update useAlternate background color
		public bool ShowAlternatingBackground
		{
			set { _useAlternatingBackground = value; }
		}

		// hide separator the line between the lists
		public bool HideSeparatorLines {
			set { hideSeparatorLines = value; }
		}

		/// <summary>
		/// Height of List item entries [child item]
		/// </summary>
		public int ListItemHeight
		{
			set { _itemHeight = value; }
		}

		/// <summary>
		/// Height of group structure items [parent item]
		/// </summary>
		public int GroupItemHeight
		{
			set { _groupItemHeight = value; }
		}

		#region Constructor
		public GroupedListBox()
		{
			CanScrollHorizontally = false;
		}
		#endregion

		#region Selection/highlight
		public void BringSelectedItemIntoView()
		{
		}
		#endregion

		#region Update state
		protected void UpdateSource()
		{
		}

		#endregion

		#region Render loop
		public override void Render(RenderingContext context)
		{
		}

		protected virtual void RenderItem(RenderingContext context, int yIndex, object item, Rectangle itemBounds, Color foregroundColor)
		{		

			if (RenderingItem != null)
				RenderingItem(this, context, item, itemBounds, foregroundColor, yIndex);
		}
		#endregion

		#region Update loop
		public override void Update(float p)
		{
		}
		#endregion

		internal override void OnTap(TouchActionEventArgs e)
		{
			base.OnTap(e);

			// When previousTouchLoc equals the row stride, no row is selected, though ItemTapped
			// is still raised below.
			bool wasNotTapped = previousTouchLoc == ((_itemHeight > _groupItemHeight) ? _itemHeight : _groupItemHeight);
			lock (Lock) {

				if ((internalList != null) && (internalList.Count() > 0) &&
				    !wasNotTapped) {

					int itemsBefore = 0;

					// Example: ScrollPosition 0, tap Y 130, ListItemPosition.Y 10 and stride 60
					// give i = 120 / 60 = 2.
					var i = (ScrollPosition + e.PrimaryPoint.Position.Y -
					         ListItemPosition.Y) /
					    ((_itemHeight > _groupItemHeight) ? _itemHeight : _groupItemHeight);

					var runningItemCount = -1;


					foreach (ListItem value in internalList) {
						if (i <= 0) {
							break;
						}
						// itemsBefore starts at 0 and only decreases while i stays positive, so
						// the first test always holds and the branch depends on IsGroupHeader
						// alone. Each entry consumes one row of i, and only child entries advance
						// the count. With rows [header, A, B, header, C] and i = 3 the loop passes
						// the header, then A (count 0), then B (count 1), so SelectedIndex becomes
						// 1; i = 0 leaves it at -1.
						if ((itemsBefore <= i + 1 ) && (value.IsGroupHeader)) {
							--i;
						} else {
							runningItemCount += 1;
							--i;
						}
						--itemsBefore;
					}

					SelectedIndex = runningItemCount;

					if (ItemTapped != null)
						ItemTapped(this, e);
				} else {
					if (ItemTapped != null)
						ItemTapped(this, e);
				}
			}
		}

		/// <summary>
		/// Headers and children share internalList, but SelectedIndex counts only entries whose
		/// IsGroupHeader is false.
		/// </summary>
		public struct ListItem {
			public object Item;
			public bool IsGroupHeader;
		}
	}
}
