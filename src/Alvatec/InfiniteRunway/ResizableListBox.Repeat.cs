/*
 * A scrolling list that copies an enumerable ItemsSource into internalList and draws rows whose
 * heights come from ItemHeights. Render lays rows out downward from the scroll offset, draws only
 * rows that meet the bounds, and records the first and last visible indices. A RenderingItem
 * subscriber draws each row if there is one; otherwise RenderItem does. Update sums ItemHeights
 * into TotalHeight and raises UpdatingItem for each item. ItemHeights needs an entry for every
 * item, because Render indexes it by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{	
	public delegate void ResizableRenderingItemDelegate(ResizableListBox resizableList, RenderingContext context, object item, Rectangle itemBounds, Color foregroundColor, int itemIndex);

	public delegate void ResizableUpdatingItemDelegate(float p, object item);

    public class ResizableListBox : ScrollViewer
    {
		protected object _itemsSource;
		private int _selectedIndex;

		/// <summary>
		/// Render sets these to the first and last rows that meet the bounds, or -1 when no row is
		/// visible.
		/// </summary>
		protected int FirstVisibleIndex;
		protected int LastVisibleIndex;

		protected Vector2 tmpVec1 = Vector2.Zero, tmpVec2 = Vector2.Zero;
		/// <summary>
		/// Absolute X at which separator lines start, not an offset from the control's left edge.
		/// </summary>
		public int SeparatorLineInset = 46;

		public event ResizableRenderingItemDelegate RenderingItem;

		public event ResizableUpdatingItemDelegate UpdatingItem;

		public virtual object ItemsSource
		{
			get
            {
				return _itemsSource;
            }
			// Rebuilds internalList and raises SelectedIndexChanged, but leaves the index itself
			// as it is.
			set
			{
				_itemsSource = value;
				UpdateSource();
				SelectedIndexChanged(this, EventArgs.Empty);
			}
		}
		
		public int[] ItemHeights { get; set; }
		
        public int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				// Out-of-range values become -1, meaning no selection; with 3 items, setting 5
				// gives -1. The event fires in both branches.
				if (value < 0 || value >= internalList.Count)
				{
					_selectedIndex = -1;
					SelectedIndexChanged(this, EventArgs.Empty);
                    return;
				}
				else
				{
					_selectedIndex = value;
					SelectedIndexChanged(this, EventArgs.Empty);
				}
			}
		}
		
		public bool ShowAlternatingBackground { get; set; }
		public bool HideSeparatorLines { get; set; }
		
		public event EventHandler SelectedIndexChanged = delegate { };

		public event EventHandler ItemTapped = delegate { };

		protected List<object> internalList = new List<object>();

		public ResizableListBox()
		{
			// internalList is still empty here, so 0 fails the range check and SelectedIndex
			// starts at -1.
			SelectedIndex = 0;
		}

		/// <summary>
		/// ItemsSource must be null or IEnumerable; ItemCount then follows the number of items
		/// copied.
		/// </summary>
		protected void UpdateSource()
		{
            internalList.Clear();
			if(ItemsSource != null)
			{
				foreach (var item in (ItemsSource as IEnumerable))
				{
					internalList.Add(item);	
				}
            }
			
			ItemCount = internalList.Count;
        }
		
		protected override void RenderFocusedOutline(RenderingContext context)
        {
			if (IsFocused)
			{
				context.DrawRectangle(TransformedBounds, new Color(0.05f, 0.05f, 0.05f, 0.02f), HasCapturedInput ? Color.Orange : Color.Transparent, 1, 0);
			}
        }

        public override void SetFocus()
        {
            base.SetFocus();
			CaptureInput();
        }

		public override void Render(RenderingContext context)
        {
			if(ItemsSource is IEnumerable)
			{
				int top = TransformedBounds.Y + (int)ScrollOffset;
				int index = 0;
				FirstVisibleIndex = -1;
				LastVisibleIndex = -1;
				context.PushClip(TransformedBounds);
				foreach (var item in internalList)
				{
					Rectangle r = new Rectangle(TransformedBounds.X, top, TransformedBounds.Width, ItemHeights[index]);
					// Example: bounds Y=100, height 200, offset 0 and rows of 50 make rows 0 to 3
					// visible; row 4 starts at 300 and only touches the bottom edge, so it is
					// skipped.
					if (r.Intersects(TransformedBounds))
					{
						if(FirstVisibleIndex < 0)
							FirstVisibleIndex = index;

						// True for odd indices only; for index 0, C# gives (-1)%2 == -1.
						if(ShowAlternatingBackground && (index - 1) %2 == 0){
							context.DrawRectangle(r,Theme.TransparentListBackground ,Color.Transparent);
						}

						if(!HideSeparatorLines)
						{
							context.DrawLine(
								new Vector2((float)SeparatorLineInset, top + ItemHeights[index]),
								new Vector2((float)(TransformedBounds.X + TransformedBounds.Width), top + ItemHeights[index]),
								Color.Gray, 0.5f);
						}

						Color color = Color.White;
						if(SelectedIndex == index)
						{
							color = Theme.OrangeColor;
						}
						
						if (RenderingItem != null)
							RenderingItem(this, context, item, r, color, index);
						else
							RenderItem(context, top, item, r, color);

						LastVisibleIndex = index;
					}
					// Advances for every row, visible or not, so the rows below keep their
					// positions.
					top += ItemHeights[index];
					index++;
				}
                context.Pop();
			}
            
			base.Render(context);
        }
		
		protected virtual void RenderItem(RenderingContext context, int yIndex, object item, Rectangle itemBounds, Color foregroundColor)
        {
			string str = item?.ToString();
			if (string.IsNullOrEmpty(str)) str = string.Empty;

			Vector2 size = context.MeasureString(Font, str);
			tmpVec1.X = TransformedBounds.X;
			// Centres the text vertically: a 50-pixel row with 20-pixel text puts it 15 pixels
			// below the row top.
			tmpVec1.Y = yIndex + (itemBounds.Height - size.Y) / 2;
            context.DrawString(str, tmpVec1.X, tmpVec1.Y, Font, foregroundColor);
        }

        public override void Update(float p)
        {
			if (ItemHeights != null)
			{
				// Recomputed every frame so the scroll extent follows changes to ItemHeights;
				// UpdatingItem fires only when ItemHeights is set.
				TotalHeight = ItemHeights.Sum();
				foreach (var item in internalList)
				{
					UpdatingItem?.Invoke(p, item);
				}
			}
			base.Update(p);
		}

		public int ItemCount {get;set;}
	
	}
}
