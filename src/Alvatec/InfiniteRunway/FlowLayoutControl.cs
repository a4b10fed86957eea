/*
 * Lays out a list of child controls in a grid of columns and rows inside a scrollable container,
 * and can draw white separator lines between cells. Each property setter and bounds change calls
 * RefreshItems. That method clears the container and re-adds every control, plus any lines, at a
 * computed position. Nothing is placed while Bounds is empty, so layout waits until the control is
 * sized. Update clamps scrolling to the content height.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public partial class FlowLayoutControl : ScrollViewer
	{
		private FlowLayoutVerticalDirection verticalDirection;
		private FlowLayoutHorizontalDirection horizontalDirection;
		private List<UIControl> controls = new List<UIControl>();
		private bool hide;
		private int fixedColumns;
		private ContainerControl canvas;
		public Int32 ItemHeight;
		public Int32 ItemWidth;
		private bool squareItems;
		private bool disableScrolling;
		public FlowLayoutVerticalDirection VerticalFlowDirection { set { verticalDirection = value; RefreshItems(); } }
		public FlowLayoutHorizontalDirection HorizontalFlowDirection { set { horizontalDirection = value; RefreshItems(); } }
		/// <summary>
		/// The setter keeps the caller's list itself, not a copy, so later changes to that list
		/// show after the next RefreshItems.
		/// </summary>
		public List<UIControl> Controls { get { return controls; } set { controls = value; RefreshItems(); } }
		public Boolean HideSeparatorLines { set { hide = value; RefreshItems(); } }
		public Int32 FixedColumnCount { set { fixedColumns = value; RefreshItems(); } }
		public bool UseSquareItems { set { squareItems = value; RefreshItems(); } }
		public Boolean DisableScrolling { get { return disableScrolling; } internal set { disableScrolling = value; } }

		public FlowLayoutControl()
		{
			canvas = new ContainerControl { BackgroundColor = Colors.Black };
			this.ContentControl = canvas;
			ClipChildren = true;
		}

		internal override void OnFingerPressed(TouchActionEventArgs e)
		{
			// When scrolling is disabled, the ScrollViewer base never receives the press.
			if (disableScrolling)
				return;

			base.OnFingerPressed(e);
		}

		public void BringSelectedItemIntoView(UIControl control)
		{
			if (AutoHide)
			{
				var area = new Rectangle(0, (int)(control.Bounds.Y - ScrollVector.Y), Bounds.Width, Bounds.Height);
				if (area.Contains(new Point(0, control.Bounds.Top)) == false)
				{
					// When the control's top is outside the area, the scroll is set so the item's
					// middle sits at the viewport's middle. A square item uses half its width as
					// its half-height, and other items use half of ItemHeight.
					ScrollVector = new Vector2(0, -(control.Bounds.Top - Bounds.Height / 2 + (squareItems ? control.Bounds.Width / 2 : ItemHeight / 2)));
				}
				if (area.Contains(new Point(0, control.Bounds.Bottom)) == false)
				{
					ScrollVector = new Vector2(0, -control.Bounds.Bottom + Bounds.Height / 2);
				}
			}
		}

		public override void Render(RenderingContext context)
		{
			base.Render(context);

			context.FillRectangle(Bounds, Colors.Black);
		}

		public override void Update(float p)
		{
			base.Update(p);

			// Scrolling down stops once the content bottom is two items past the viewport bottom.
			// For example, a 1000-pixel canvas in a 400-pixel view with ItemHeight 50 stops at
			// -700.
			if (ScrollVector.Y < -(canvas.Bounds.Height - Bounds.Height + ItemHeight * 2))
				ScrollVector = new Vector2(0, -(canvas.Bounds.Height - Bounds.Height + ItemHeight * 2));

		}

		public void AddControl(UIControl control)
		{
			controls.Add(control);
			RefreshItems();
		}

		public override void Dispose()
		{
			canvas.Dispose();
			foreach (var control in controls)
			{
				control.Dispose();
			}
			// The controls are disposed and the list is emptied, so the control cannot be laid out
			// again with disposed children.
			controls.Clear();
		}

		internal void RemoveControl(UIControl control)
		{
			controls.Remove(control);
			RefreshItems();
		}

		public void RefreshItems()
		{
			if (Bounds != Rectangle.Empty)
			{
				if (squareItems)
				{
					horizontalDirection = FlowLayoutHorizontalDirection.LeftToRight;
					// Square items always flow left to right and split the width evenly, less 2
					// pixels each. A width of 300 with 3 columns gives an ItemWidth of 98.
					ItemWidth = (int)(Bounds.Width / fixedColumns) - 2;
				}

				// In Flow mode the column count is however many ItemWidth cells fit. Every other
				// mode uses FixedColumnCount.
				var columnCount = horizontalDirection != FlowLayoutHorizontalDirection.Flow ? fixedColumns : (int)(Bounds.Width / ItemWidth);
				var posX = 0;
				var posY = 0;
				var rows = 1;
				var column = 0;
				ContentControl.ChildControls.Clear();
				foreach (var control in controls)
				{
					if (horizontalDirection == FlowLayoutHorizontalDirection.LeftToRight)
					{
						posX = column * ItemWidth;
					}
					else if (horizontalDirection == FlowLayoutHorizontalDirection.RightToLeft)
					{
						// Columns are mirrored from the right edge. With width 300 and ItemWidth
						// 100, column 0 starts at 200.
						posX = Bounds.Width - column * ItemWidth - ItemWidth;
					}
					else if (horizontalDirection == FlowLayoutHorizontalDirection.AnchoredCenter)
					{
						var middle = Bounds.Width / 2;
						// The fixed columns are centred as a block. With width 400, 3 columns and
						// ItemWidth 100, column 0 starts at 50.
						posX = middle - ItemWidth * fixedColumns / 2 + column * ItemWidth;
					}
					else
					{
						if (squareItems)
						{
							posX = column * ItemWidth;
						}
						else
						{
							// Flow columns share the whole width, rounded up. With width 310 and
							// ItemWidth 100 there are 3 columns, spaced ceil(103.3), which is 104
							// pixels.
							posX = (int)(column * Math.Ceiling((float)Bounds.Width / columnCount));
						}
					}

					if (verticalDirection == FlowLayoutVerticalDirection.TopToBottom)
					{
						// Both vertical directions place rows from the top down.
						posY = (rows - 1) * ItemHeight;
					}
					else
					{
						posY = (rows - 1) * ItemHeight;
					}

					control.IsAttachedToLayout = true;
					// Flow cells, when not square, are 2 pixels narrower than ItemWidth. This
					// leaves room for the separator lines.
					control.Bounds = new Rectangle(posX, posY, squareItems ? ItemWidth : ItemWidth - (horizontalDirection == FlowLayoutHorizontalDirection.Flow ? 2 : 0), ItemHeight);
					ContentControl.ChildControls.Add(control);

					// After the last column, the next control wraps to column 0 of a new row.
					if (column < columnCount - 1)
					{
						column++;
					}
					else
					{
						column = 0;
						rows++;
					}
				}

				if (hide == false)
				{
					if (horizontalDirection == FlowLayoutHorizontalDirection.Flow)
					{
						// Vertical lines go at each column boundary except the outer edges, 1
						// pixel left of the boundary.
						int stop = squareItems ? fixedColumns : (int)(Bounds.Width / ItemWidth);
						for (int x = 1; x < stop; x++)
						{
							var line = new Line(new Point(x * ItemWidth - 1, 0), new Point(x * ItemWidth - 1, canvas.Bounds.Height), Colors.White);
							ContentControl.ChildControls.Add(line);
						}
						// One horizontal line is drawn per row boundary across the container
						// height, counting a partial last row. Square grids also get a closing
						// line along the bottom.
						for (int y = 1; y < (ContentControl.Bounds.Height / ItemHeight) + (ContentControl.Bounds.Height % ItemHeight != 0 ? 1 : 0); y++)
						{
							var line = new Line(new Point(0, y * ItemHeight - 1), new Point(!squareItems ? Bounds.Width : fixedColumns * ItemWidth, y * ItemHeight - 1), Colors.White);
							ContentControl.ChildControls.Add(line);
						}
						if (squareItems)
						{
							var line = new Line(new Point(0, ContentControl.Bounds.Height - 1), new Point(ContentControl.Bounds.Width, ContentControl.Bounds.Height - 1), Colors.White);
							ContentControl.ChildControls.Add(line);
						}
					}
				}
			}
		}

		protected override void OnBoundsChanged()
		{

			RefreshItems();

		}

		internal void Clear()
		{
			// Unlike Dispose, this removes the controls without disposing them.
			controls.Clear();
			canvas.ChildControls.Clear();
		}
	}
}
