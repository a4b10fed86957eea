/*
 * Shows one item from Items at a time, with its title and text between two arrow buttons and a row
 * of dots marking the selected item. The selection changes on an arrow click, on a timed
 * auto-advance in Update, or on a horizontal drag that Update turns into a move once the finger is
 * released past a threshold. MoveToNext and MoveToPrevious push FingerOffset.X off to one side and
 * set isSelectionDirty. Update then eases that offset back to zero each frame, and Render shifts
 * the text by it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Alvatec.Input;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;


namespace Alvatec.InfiniteRunway
{
	public struct CarouselItem
	{
		public string Title { get; set; }
		public string Text { get; set; }
		public string Image { get; set; }
	}
	class CarouselControl : ContainerControl
	{
		/// <summary>
		/// Width of each arrow button; the text column is the control's width minus two of these,
		/// starting one button in from the left.
		/// </summary>
		int buttonWidth;
		Button previousButton;
		Button nextButton;
		List<CarouselItem> items;

		int titleFont;
		int contentFont;

		public bool isSelectionDirty;
		/// <summary>
		/// -1 means nothing is selected yet; the first Update sets it to 0, so Items must hold at
		/// least one entry by then.
		/// </summary>
		int selectedIndex = -1;
		public List<CarouselItem> Items { get { return items; } set { items = value; } }
		public int SelectedIndex
		{
			get { return selectedIndex; }
			set 
			{ 
				selectedIndex = value;
				SelectedIndexChanged();
			}
		}

		public CarouselItem SelectedItem
		{
			get
			{
				return Items[selectedIndex];
			}
		}
		/// <summary>
		/// Wraps to the first item after the last; with 4 items and index 3, NextIndex gives 0.
		/// </summary>
		public CarouselItem NextItem
		{
			get
			{
				if (selectedIndex == Items.Count - 1)
					return Items[0];
				else
					return Items[SelectedIndex + 1];
			}
		}
		public int NextIndex
		{
			get
			{
				if (selectedIndex == Items.Count - 1)
					return 0;
				else
					return SelectedIndex + 1;
			}
		}

		/// <summary>
		/// Wraps to the last item before the first; with 4 items and index 0, PreviousIndex gives
		/// 3.
		/// </summary>
		public CarouselItem PreviousItem
		{
			get
			{
				if(selectedIndex == 0)
					return Items[Items.Count - 1];
				else
					return Items[SelectedIndex - 1];
			}
		}

		public int PreviousIndex
		{
			get
			{
				if (selectedIndex == 0)
					return Items.Count - 1;
				else
					return SelectedIndex - 1;
			}
		}


		/// <summary>
		/// Runs from construction. Update moves to the next item once this reaches timerDuration
		/// milliseconds, and clicks, drags and auto-advance restart it so each wait lasts a full
		/// period.
		/// </summary>
		Stopwatch timer = new Stopwatch();
		float timerDuration = 5000;
		public float TimerDuration
		{
			get { return timerDuration; }
			set { timerDuration = value; }
		}
		StringBuilder stringBuilder = new StringBuilder();
		/// <summary>
		/// Render subtracts X from the text position, so positive values shift the content left and
		/// negative values shift it right.
		/// </summary>
		public Vector2 FingerOffset = new Vector2(0,0);
		int fingerDownID;
		Vector2 fingerDownPosition = Vector2.Zero;
		int movedDistance = 0;
		/// <summary>
		/// X is the drag distance past which a release changes the selection, set to 10% of the
		/// width when the bounds change.
		/// </summary>
		Vector2 offsetBounds = new Vector2(0,0);
		
		Rectangle titleBounds;
		Vector2 titleSize;
		Rectangle textBounds;
		Vector2 textSize;

		public CarouselControl()
		{
			buttonWidth = UIUtils.ScaleForCurrentDPI(50);
			if (titleFont == 0 || contentFont == 0)
			{
				titleFont = UIUtils.GetFont("SegoeWP", UIUtils.ScaleForCurrentDPI(Theme.TextSizes.TwentyFour));
				contentFont = UIUtils.GetFont("SegoeWP", UIUtils.ScaleForCurrentDPI(Theme.TextSizes.Large));
			}
			previousButton = new Button();
			previousButton.FontFamily = "RenleLix";
			previousButton.ShowOutline = true;
			previousButton.Content = "\uE83E";
			previousButton.ShowBackground = false;
			previousButton.ShowOutline = false;
			previousButton.ButtonClicked += PreviousButton_ButtonClicked;
			
			nextButton = new Button();
			nextButton.FontFamily = "RenleLix";
			nextButton.ShowOutline = true;
			nextButton.Content = "\uE83B";
			nextButton.ShowBackground = false;
			nextButton.ShowOutline = false;
			nextButton.ButtonClicked += NextButton_ButtonClicked;
			
			
			AddChild(previousButton);
			AddChild(nextButton);
			timer.Start();
		}

		void PreviousButton_ButtonClicked(object sender, EventArgs e)
		{
			MoveToPrevious();
			timer.Restart();
		}

		void NextButton_ButtonClicked(object sender, EventArgs e)
		{
			MoveToNext();
			timer.Restart();
		}

		public void MoveToPrevious()
		{
			if(selectedIndex == 0)
				SelectedIndex = Items.Count - 1;
			else
				SelectedIndex = SelectedIndex - 1;

			// Starts the new item left of view, half the width plus a scaled 400 pixels away, so
			// the easing in Update slides it right into place; MoveToNext mirrors this from the
			// right.
			FingerOffset.X = TransformedBounds.Width/2 + UIUtils.ScaleForCurrentDPI(400);
			isSelectionDirty = true;
			fingerDown = false;
		}

		public void MoveToNext()
		{
			if(selectedIndex == Items.Count - 1)
				SelectedIndex = 0;
			else
				SelectedIndex = SelectedIndex + 1;

			FingerOffset.X = -(TransformedBounds.Width / 2) - UIUtils.ScaleForCurrentDPI(400);
			isSelectionDirty = true;
			fingerDown = false;
		}

		internal override void OnFingerPressed(TouchActionEventArgs e)
		{
			fingerDown = true;
			e.Handled = true;
			fingerDownPosition = e.Position;
			movedDistance = 0;
			fingerDownID = e.ID;
			UIManager.CaptureInput(e.ID, this);
			base.OnFingerPressed(e);
			
		}
		internal override void OnFingerReleased(TouchActionEventArgs e)
		{
			UIManager.ReleaseCapture(e.ID, this);
			fingerDown = false;
			int MIN_SCROLL_BEFORE_CANCEL = UIUtils.ScaleForCurrentResolution(20);
			// Only a release by the pressing finger that moved less than the scaled 20-pixel
			// threshold counts as a tap and is marked handled.
			if (e.ID == fingerDownID && Enabled && movedDistance < MIN_SCROLL_BEFORE_CANCEL)
				e.Handled = true;
			base.OnFingerReleased(e);
		}

		internal override void OnFingerMoved(TouchActionEventArgs e)
		{
			if(!fingerDown)
				return;
			// Distance counts both axes, but the stored offset takes X from the press point;
			// dragging 60 pixels left gives FingerOffset.X = 60.
			movedDistance = (int)(fingerDownPosition - e.Position).Length();
			Vector2 p2 = new Vector2(e.Position.X, e.Position.Y);
			Vector2 delta = new Vector2(fingerDownPosition.X - p2.X, TransformedBounds.Center.Y - p2.Y);

			// Moves of 5 pixels or less are treated as jitter and neither drag the content nor
			// restart the timer.
			if (movedDistance > 5)
			{
				FingerOffset = delta; ;
				timer.Restart();
			}
			
			base.OnFingerMoved(e);
		}
		/// <summary>
		/// Measures the wrapped title and text at the width between the arrows; Render centres them
		/// using these sizes, which are only updated here.
		/// </summary>
		void SelectedIndexChanged()
		{
			stringBuilder.Clear().Append(Items[selectedIndex].Title);
			titleSize = InfiniteRunwayGame.Instance.RenderingContext.MeasureString(titleFont,stringBuilder, TransformedBounds.Width - buttonWidth*2,float.MaxValue);
			stringBuilder.Clear().Append(Items[selectedIndex].Text);
			textSize = InfiniteRunwayGame.Instance.RenderingContext.MeasureString(contentFont, stringBuilder, TransformedBounds.Width - buttonWidth * 2, float.MaxValue);
		}

		protected override void OnTransformedBoundsChanged()
		{
			// The first bounds come from the base constructor, before the arrows exist.
			if (nextButton == null)
				return;
			// The arrows stand at the control's left and right ends (bounds are screen pixels).
			previousButton.Bounds = new Rectangle(Bounds.X, Bounds.Y, buttonWidth, Bounds.Height);
			nextButton.Bounds = new Rectangle(Bounds.Right - buttonWidth, Bounds.Y, buttonWidth, Bounds.Height);
			offsetBounds.X = (int)(TransformedBounds.Width * .1f);
			FingerOffset.X = 0;
			fingerDown = false;
			base.OnTransformedBoundsChanged();
		}

		public override void Update(float p)
		{
			if(SelectedIndex == -1)
			{
				// do initial setup
				SelectedIndex = 0;
				
			}
			if(timer.ElapsedMilliseconds >= timerDuration)
			{
				MoveToNext();
				timer.Restart();
			}

			if (isSelectionDirty)
			{
				// Step is -X*p clamped to ±max, doubled when p > .3, scaled by (1 - .999p), then
				// divided by p and truncated. With max 1, p = .016 and X = 100, the step is -1,
				// then -0.984, so X drops by 61 to 39; the next frame gives X = 1, which ends the
				// slide.
				float max = UIUtils.ScaleForCurrentResolution(p<.03 ? 1 : 2.5f);
				float correction = Math.Max(-max, Math.Min(max, -(float)FingerOffset.X * p));
				if (p > .3)
					correction *= 2;
				correction = correction - (correction * p * .999f);

				FingerOffset.X += (int)((correction) / p);
				
				if (FingerOffset.X >= -1 && FingerOffset.X <= 1)
				{
					isSelectionDirty = false;
					FingerOffset.X = 0;
				}
			}
			else if (!isSelectionDirty && !fingerDown)
			{
				// After a release, a width of 480 gives a 48-pixel threshold, so a 60-pixel drag
				// left moves to the next item. A shorter drag sets the dirty flag instead, and the
				// content eases back.
				if (FingerOffset.X >= offsetBounds.X && offsetBounds.X != 0 && movedDistance != 0)
				{
					MoveToNext();
				}
				else if (FingerOffset.X <= -offsetBounds.X && offsetBounds.X != 0 && movedDistance != 0)
				{
					MoveToPrevious();
				}
				else if (FingerOffset.X != 0)
				{
					isSelectionDirty = true;

				}
			}
			base.Update(p);
		}
		public override void Render(RenderingContext context)
		{
			context.PushClip(TransformedBounds);
			// This local margin is unrelated to the FingerOffset field; the dots are centred this
			// far above the bottom edge.
			int fingerOffset = UIUtils.ScaleForCurrentDPI(20);
			int buttonSize = UIUtils.ScaleForCurrentDPI(20);
			int itemHeight = UIUtils.ScaleForCurrentDPI(40) + fingerOffset + buttonSize;
			int titleSpacing = UIUtils.ScaleForCurrentDPI(40);
			float neededHeight = buttonSize + titleSize.Y + titleSpacing + textSize.Y + itemHeight;
			int yOff = (int)(TransformedBounds.Height - neededHeight) / 2;
			// textBounds copies this X, so the title and the text slide together.
			titleBounds = new Rectangle(TransformedBounds.X + buttonWidth - (int)(FingerOffset.X), TransformedBounds.Y + yOff, TransformedBounds.Width - buttonWidth*2, UIUtils.ScaleForCurrentDPI((int)titleSize.Y));
			
			context.DrawString(Items[selectedIndex].Title, ref titleBounds, titleFont, Theme.ProUpgradeColor, VerticalAlignment.Center, HorizontalAlignment.Center);

			textBounds = new Rectangle(titleBounds.X, titleBounds.Y + (int)titleSize.Y + titleSpacing, TransformedBounds.Width - buttonWidth * 2, (int)textSize.Y);
			context.DrawString(Items[selectedIndex].Text, ref textBounds, contentFont, Color.White, VerticalAlignment.Center, HorizontalAlignment.Center);

			float circleDiameter = 20;
			float circleSpacing = 5;
			// Centres the dot row: with 3 items the row is 3*20 + 2*5 = 70 wide and starts 35 left
			// of centre, so the dot centres fall at startX + 10, 35 and 60.
			float startX = TransformedBounds.Center.X - ((circleDiameter * Items.Count) + (circleSpacing * (Items.Count - 1))) / 2.0f;
			for (int i = 0; i < Items.Count; i++)
			{
				context.FillCircle(startX + (circleDiameter * i) + (circleSpacing * i) + (circleDiameter /2.0f), TransformedBounds.Bottom -fingerOffset, circleDiameter/2.0f, i == selectedIndex ? Color.White : Color.SlateGray);
			}

			context.Pop();
			base.Render(context);
		}

	}
}
