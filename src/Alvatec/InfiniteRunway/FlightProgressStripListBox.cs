/*
 * Shows flight progress strips as a vertical stack of strip controls inside a scrollable canvas,
 * and lets the user drag a strip to a new slot. AddStrip and RemoveStrip keep the controls list,
 * the canvas children and the touch handlers in step. Each change ends in RefreshItems, which
 * re-lays out every strip by its list index and sizes the canvas. Setting atcEntity also calls
 * RefreshItems, and a drag's drop slot is swapped in that entity's FlightStrips.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public class FlightProgressStripListBox : ScrollViewer
	{
		private List<ATCFlightProgressStripControl> controls = new List<ATCFlightProgressStripControl>();
		private Grid grid;
		private Canvas canvas;
		public Int32 ItemHeight;

		/// <summary>
		/// Set together with dragOffset and dragging when a strip is pressed, and read by the list
		/// box's own move and release overrides.
		/// </summary>
		private ATCFlightProgressStripControl draggedControl;
		private Int32 dragOffset;
		private Boolean dragging;

		private ATC.ATCEntity currentAtcEntity;
		public ATC.ATCEntity atcEntity
		{
			set
			{
				currentAtcEntity = value;
				RefreshItems();
			}
		}

		public FlightProgressStripListBox()
		{
			canvas = new Canvas { BackgroundColor = Colors.Transparent };
			this.ContentControl = canvas;

			RefreshBounds();
		}

		public override void Dispose()
		{
			base.Dispose();
			canvas.Dispose();
		}

		public override void Render(RenderingContext context)
		{
			base.Render(context);

			context.FillRectangle(canvas.BoundsAbsolute, Colors.Black);
		}

		private void RefreshBounds()
		{
			// The canvas is never shorter than the viewer, so it can always be scrolled. For
			// example, 10 strips at ItemHeight 40 need 400 pixels, and in a 300-pixel viewer the
			// canvas becomes 400.
			canvas.Bounds = new Rectangle(0, 0, Bounds.Width, Math.Max(Bounds.Height, controls.Count * ItemHeight));
		}

		/// <summary>
		/// Removes the strip control matching the strip from the canvas and re-adds it,
		/// so that control ends up last in the child list.
		/// </summary>
		public void BringStripToTop(FlightProgressStrip strip)
		{
			foreach (var q in controls)
				if (q.flightProgressStrip == strip)
					canvas.ChildControls.Remove(q);

			foreach (var q in controls)
				if (q.flightProgressStrip == strip)
					canvas.ChildControls.Add(q);
		}

		public void AddStrip(FlightProgressStrip strip, ATC.ATCEntity atcEntity)
		{
			// A strip that already has a control is ignored, so each strip appears at most once.
			foreach (var q in controls)
			{
				if (q.flightProgressStrip == strip)
				{
					return;
				}
			}
			// The height is read from ItemHeight here, but RefreshItems sets the final bounds
			// straight away.
			var flightProgressStripControl = new ATCFlightProgressStripControl(strip, atcEntity)
			{
				BoundsDock = ControlBoundsDock.Left | ControlBoundsDock.Right,
				Margin = new Rectangle(2, 0, 2, 0),
				Bounds = new Rectangle(0, 0, 0, ItemHeight),
				HorizontalAlignment = HorizontalAlignment.Stretch
			};

			AddStripControl(flightProgressStripControl);

			// AddStripControl has already laid out the new control by its index before it joins
			// the canvas.
			canvas.ChildControls.Add(flightProgressStripControl);
		}

		private void AddStripControl(ATCFlightProgressStripControl stripControl)
		{
			stripControl.FingerPressed += control_FingerPressed;
			stripControl.FingerReleased += control_FingerReleased;
			stripControl.FingerMoved += control_FingerMoved;

			controls.Add(stripControl);
			RefreshItems();
		}

		internal void RemoveStrip(FlightProgressStrip strip)
		{
			var stripControl = controls.FirstOrDefault(x => x.flightProgressStrip == strip);
			if (stripControl != null)
			{
				RemoveStripControl(stripControl);
			}
		}

		private void RemoveStripControl(ATCFlightProgressStripControl stripControl)
		{
			stripControl.FingerPressed -= control_FingerPressed;
			stripControl.FingerReleased -= control_FingerReleased;
			stripControl.FingerMoved -= control_FingerMoved;

			// It leaves both the list and the canvas, so later layout passes close the gap it
			// left.
			controls.Remove(stripControl);
			canvas.ChildControls.Remove(stripControl);
			RefreshItems();
		}

		internal override void OnFingerMoved(TouchActionEventArgs e)
		{
			base.OnFingerMoved(e);

			if (dragging)
			{
				// The dragged strip keeps its horizontal grab offset and is centred vertically on
				// the finger.
				draggedControl.Bounds = new Rectangle(e.Location.X - dragOffset, e.Location.Y - ItemHeight / 2, draggedControl.Bounds.Width, draggedControl.Bounds.Height);
			}
		}

		internal override void OnFingerReleased(TouchActionEventArgs e)
		{
			base.OnFingerReleased(e);

			if (dragging)
			{
				dragging = false;
				// The drop slot comes from integer division. With ItemHeight 40, a release at Y 95
				// gives slot 2.
				var index = e.Location.Y / ItemHeight;
				if (currentAtcEntity != null && index < currentAtcEntity.FlightStrips.xRunwayQueue.Count)
				{
					// A valid slot is swapped with the dragged control's current index in the ATC
					// entity's strip list. A drop past the runway queue, or with no entity set,
					// only re-lays out the strips, which snaps the dragged strip back into place.
					currentAtcEntity.FlightStrips.SwapFlightStripPosition(index, controls.IndexOf(draggedControl));
				}
				else
				{
					RefreshItems();
				}
			}
		}

		private void control_FingerPressed(object sender, EventArgs e)
		{
			var control = sender as ATCFlightProgressStripControl;
			if (control != null)
			{
				// The offset is the distance from the strip's left edge to the first current
				// touch, so the strip does not jump sideways when the drag starts.
				dragOffset = (int)CurrentTouches[0].LocationAbsolute.X - control.Bounds.X;
				dragging = true;

				draggedControl = control;

			}
		}

		private void control_FingerReleased(object sender, EventArgs e)
		{
		}

		private void control_FingerMoved(object sender, EventArgs e)
		{
		}

		private void RefreshItems()
		{
			bool refresh = true;
			while(refresh)
			{
				refresh = false;
				// A strip whose Owner is null is removed here. Removing it changes the list being
				// enumerated, so the loop breaks out and starts the pass again until a full pass
				// removes nothing.
				foreach (var flightProgressStripControl in controls)
				{
					if (flightProgressStripControl.flightProgressStrip.Owner != null)
					{
						// Each strip sits at its list slot with a 2-pixel side inset and a 1-pixel
						// gap below it.
						flightProgressStripControl.Bounds = new Rectangle(2, controls.IndexOf(flightProgressStripControl) * ItemHeight, Bounds.Size.Width - 4, ItemHeight - 1);
						// The text is refreshed on every layout pass.
						flightProgressStripControl.RefreshText();
					}
					else
					{
						RemoveStripControl(flightProgressStripControl);
						refresh = true;
						break;
					}
				}
			}
			RefreshBounds();
		}
	}
}
