using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// This is the slider for touch devices. It can either be a vertical or horizontal slider.
	/// To get the value, either register an event handler for SliderPositionChanged or use DataContext.
	/// </summary>
	public partial class Slider : BindableUIControl
	{
		public event EventHandler<SliderPositionChangedEventArgs> SliderPositionChanged;

		private float minimum;
		// A slider not given its range runs from 0 to 1 (the time page reads a fraction of a day).
		private float maximum = 1;
		private float value;

		private SliderOrientation sliderOrientation;
		protected Color trackColor;
		protected Color thumbColor;

		private float sliderTicks = 0;

		private bool snapToTicks;

		protected bool EnableThumbSlider;

		private string text;

		protected bool mouseButtonPressed;
		protected bool initialized;

		protected int verticalOffset = 12;

		#region Properties

		public new float Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;

				// Setting Value in code writes it to the bound data under Label as given. It is
				// not clamped or snapped, and SliderPositionChanged is not raised.
				if (DataContext != null && Label != null)
				{
					new Binding(DataContext, Label).SetValue(value);
				}
			}
		}

		/// <summary>
		/// The name of the data context's property the value is written to.
		/// </summary>
		public string Label { get; set; }

		public int LargeChange { get; set; }

		public int SmallChange { get; set; }

		public float Maximum
		{
			set
			{
				maximum = value;
			}
		}

		public float Minimum
		{
			set
			{
				minimum = value;
			}
		}

		public SliderOrientation Orientation
		{
			set
			{
				sliderOrientation = value;
			}
		}

		public float Ticks
		{
			set
			{
				sliderTicks = value;
			}
		}

		public bool SnapToTicks
		{
			set
			{
				snapToTicks = value;
			}
		}

		public Color TrackColor
		{
			set
			{
				trackColor = value;
			}
		}

		public Color ThumbColor
		{
			set
			{
				thumbColor = value;
			}
		}

		public string Text
		{
			set
			{
				text = value;
			}
		}

		#endregion Properties

		#region Methods

		public Slider()
		{
			// The theme's slider look.
			trackColor = Theme.SliderTrackColor;
			thumbColor = Theme.SliderThumbColor;
		}

		internal override void OnFingerMoved(TouchActionEventArgs e)
		{
			if (mouseButtonPressed)
				UpdateValue(e.Position);

			base.OnFingerMoved(e);
		}

		internal override void OnFingerPressed(TouchActionEventArgs e)
		{
			mouseButtonPressed = true;
			UpdateValue(e.Position);

			base.OnFingerPressed(e);
		}

		internal override void OnFingerReleased(TouchActionEventArgs e)
		{
			mouseButtonPressed = false;

			base.OnFingerReleased(e);
		}

		public override void Update(float dt)
		{
			base.Update(dt);
		}

		private void UpdateValue(Vector2 position)
		{
			if (!Visibility)
				return;

			switch (sliderOrientation)
			{
				case SliderOrientation.Vertical:
					// In vertical mode the bottom edge maps to the minimum and the top edge to the
					// maximum. With Y=0, height 100, a range of 0 to 10 and a touch at Y=25, the
					// value is 7.5.
					UpdateValue(((float)position.Y - Bounds.Y - Bounds.Height) * (minimum - maximum) / Bounds.Height + minimum);
					break;
				case SliderOrientation.Horizontal:
					// With X=0, width 200, a range of 0 to 10 and a touch at X=50, the value is
					// 2.5.
					UpdateValue(((float)position.X - Bounds.X) * (maximum - minimum) / Bounds.Width + minimum);
					break;
			}
		}

		private void UpdateValue(float newValue)
		{
			float oldValue = this.value;
			this.value = newValue;

			// The value is clamped first and snapped afterwards.
			if (this.value < minimum)
				this.value = minimum;
			if (this.value > maximum)
				this.value = maximum;

			// Ticks must be nonzero when snapping is enabled. For example, 7.3 with ticks of 2
			// rounds 3.65 to 4, giving 8.
			if (snapToTicks)
				this.value = (float)Math.Round(this.value / sliderTicks, 0) * sliderTicks;

			if (DataContext != null && Label != null)
			{
				new Binding(DataContext, Label).SetValue(this.value);
			}

			// This event is raised with a null sender, and it fires even when the value did not
			// change.
			SliderPositionChanged?.Invoke(null, new SliderPositionChangedEventArgs(oldValue, this.value));
		}

		protected void OnSliderPositionChanged(object middleSnapSlider, SliderPositionChangedEventArgs sliderPositionChangedEventArgs)
		{
			SliderPositionChanged?.Invoke(middleSnapSlider, sliderPositionChangedEventArgs);
		}

		public override void Render(RenderingContext context)
		{
			Rectangle renderableRectangle = new Rectangle(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);

			switch (sliderOrientation)
			{
				case SliderOrientation.Horizontal:
					// Only the horizontal orientation draws a track and calls the thumb hooks. A
					// vertical slider draws only its text.
					context.DrawRectangle(new Rectangle(renderableRectangle.X, renderableRectangle.Center.Y - 6, renderableRectangle.Width - 2, 10), trackColor, Color.Transparent, 0, 5);

					RenderControl(context, ref renderableRectangle);
					break;
			}

			if (!string.IsNullOrEmpty(text))
			{
				// The text is drawn at 70% of the default font size, centred below the track's
				// midline.
				float fontScale = .7f;
				int font = UIUtils.GetFontForCurrentDpi(Theme.DefaultFontFamily, (int)(Theme.TextSizes.Normal * fontScale));
				Vector2 textSize = context.MeasureString(font, text);
				context.DrawString(text, renderableRectangle.Center.X - textSize.X / 2, renderableRectangle.Center.Y + verticalOffset + 6, font, Color.White);
			}
		}

		/// <summary>
		/// Rendering the control itself. Either a vertical or horizonal slider.
		/// </summary>
		/// <param name="context">The rendering context, that can be used to render textures etc.</param>
		/// <param name="bounds">The bounds of the track.</param>
		private void RenderControl(RenderingContext context, ref Rectangle bounds)
		{
			RenderTrack(context);
			RenderThumb(context);
		}

		protected virtual void RenderTrack(RenderingContext context)
		{
		}

		/// <summary>
		/// The thumb stands on the track at the value's share of the range.
		/// </summary>
		protected virtual void RenderThumb(RenderingContext context)
		{
			int size = 20;
			int x = Bounds.X + (maximum > minimum ? (int)((value - minimum) / (maximum - minimum) * (Bounds.Width - size)) : 0);
			context.DrawRectangle(new Rectangle(x, Bounds.Center.Y - size / 2, size, size), thumbColor, Color.Transparent, 0, size / 2);
		}

		#endregion Methods
	}
}
