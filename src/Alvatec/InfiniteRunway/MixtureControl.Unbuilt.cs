/*
 * Drives an engine's mixture lever state through a button that, while pressed, shows a separate
 * vertical slider beside it. Pressing places and fades in the slider and records the touch point
 * and current value. Dragging turns vertical distance from that point into a new lever value
 * written to the state. Releasing or pausing fades the slider out. Render reads the value back
 * each frame, so the thumb and label follow the state rather than the drag.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using static Alvatec.InfiniteRunway.ModalHelper;
using System.Text;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Mixture control.
	/// </summary>
	public class MixtureControl : Button
	{

		/// <summary>
		/// Per-engine lever value; starts invalid and is set once in the constructor.
		/// </summary>
		private StateHandle mixtureState = StateHandle.Invalid;
		private string startText = String.Empty;
		private string stopText = String.Empty;

		private Slider slider;

		/// <summary>
		/// Gets the fade in speed.
		/// </summary>
		/// <value>The fade in speed.</value>
		public float FadeInSpeed { get; protected set; } = 5f;

		/// <summary>
		/// Gets the fade out speed.
		/// </summary>
		/// <value>The fade out speed.</value>
		public float FadeOutSpeed { get; protected set; } = 200f;

		/// <summary>
		/// Gets or sets the current alpha.
		/// </summary>
		/// <value>The current alpha.</value>
		protected float currentAlpha;
		/// <summary>
		/// Gets or sets the target alpha.
		/// </summary>
		/// <value>The target alpha.</value>
		protected float targetAlpha;

		/// <summary>
		/// Captured on press; OnFingerMoved measures each move against these rather than against
		/// the previous move.
		/// </summary>
		private Vector2 downPosition;
		private float valueDown = 0;
		private StringBuilder builder = new StringBuilder();

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public MixtureControl(string rootPath, int index) : base()
		{
			// For rootPath "a/" and index 2 the path is "a/systems/engines/2/mixture_lever".
			var mixtureLeverPath = rootPath + "systems/engines/" + index.ToString() + "/mixture_lever";

			mixtureState = StateManager.GetHandle(mixtureLeverPath);

			UIManager.ModalDialogChanged += UIManager_ModalDialogChanged;
			InfiniteRunwayCore.Instance.Paused += Instance_Paused;

			slider = new MixtureSlider();

			slider.Background = Color.Black;

			slider.Maximum = 1f;
			slider.Minimum = 0f;
			slider.Orientation = SliderOrientation.Vertical;
			slider.Value = 0;
			slider.TrackColor = new Color(Color.Black, 0.7f);

			slider.SliderPositionChanged += Slider_SliderPositionChanged;

			// The slider belongs to the page's UIManager, not to this button, so OnFingerPressed
			// places it from this button's TransformedBounds.
			WindowContainer.Instance.CurrentPage.UIManager.AddChild(slider);
		}

		/// <summary>
		/// Raises the finger pressed event.
		/// </summary>
		/// <param name="e">E.</param>
		internal override void OnFingerPressed(TouchActionEventArgs e)
		{
			UIManager.CaptureInput(e.ID, this);

			e.Handled = true;

			int size = UIUtils.ScaleValue(ScalingType.Dpi, 30);
			var sliderPadding = (size / 5);

			var sliderHeight = UIUtils.ScaleForCurrentDPI(200);
			var scalingType = UIUtils.ScalingType;
			UIUtils.ScalingType = ScalingType.Dpi;
			// With a scaled size of 30, padding is 6, so the slider is 42 wide, its left edge 48
			// left of the button, vertically centred on it; the scaling type is restored
			// afterwards.
			slider.Bounds = new Rectangle(TransformedBounds.Left - sliderPadding * 3 - size, transformedBounds.Center.Y - (sliderHeight / 2), size + (sliderPadding * 2), sliderHeight);
			UIUtils.ScalingType = scalingType;
			slider.Visibility = true;
			targetAlpha = 1f;

			downPosition = e.Position;
			// slider.Value is what Render last copied from the state, so a drag starts from the
			// lever's current value.
			valueDown = slider.Value;

			base.OnFingerPressed(e);
		}

		internal override void OnFingerMoved(TouchActionEventArgs e)
		{
			var sliderHeight = UIUtils.ScaleForCurrentDPI(150);

			float newValue = 0;

			var diff = downPosition.Y - e.Position.Y;
			// Moving up lowers Y and raises the value: from 0.5, a 75-unit upward drag over 150
			// gives 1.0; the clamp keeps results within 0 to 1.
			newValue = valueDown + (diff / (sliderHeight));

			newValue = Math.Min(1, Math.Max(0, newValue));

			StateManager.SetValue(mixtureState, newValue);

			base.OnFingerMoved(e);
		}

		/// <summary>
		/// Raises the finger released event.
		/// </summary>
		/// <param name="e">E.</param>
		internal override void OnFingerReleased(TouchActionEventArgs e)
		{
			targetAlpha = 0;
			UIManager.ReleaseCapture(e.ID, this);
			base.OnFingerReleased(e);
		}

		/// <summary>
		/// Handles the pause.
		/// </summary>
		private void Instance_Paused(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Close the slider.
		/// </summary>
		private void Close()
		{
			targetAlpha = 0;
		}

		private void UIManager_ModalDialogChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Update the specified dt.
		/// </summary>
		/// <param name="dt">Dt.</param>
		public override void Update(float dt)
		{
			// Both speeds are overwritten with 20 each frame, so the branch below yields the same
			// rate either way.
			FadeInSpeed = 20f;
			FadeOutSpeed = 20f;

			var fadingSpeed = FadeInSpeed;

			if (currentAlpha < targetAlpha)
				fadingSpeed = FadeOutSpeed;

			// Each frame covers dt × speed of the remaining gap: at dt 0.016 that is 32%, so alpha
			// goes 0, 0.32, 0.54 toward 1.
			currentAlpha = currentAlpha + ((targetAlpha - currentAlpha) * dt * (fadingSpeed));

			slider.Opacity = currentAlpha;

			// Visibility follows opacity, so a faded-out slider is hidden and any rise above 0.01
			// shows it again.
			if (slider.Opacity < 0.01f)
				slider.Visibility = false;
			else
				slider.Visibility = true;


			base.Update(dt);
		}

		/// <summary>
		/// Raises the button clicked event.
		/// </summary>
		protected override void OnButtonClicked()
		{
		}

		private void Slider_SliderPositionChanged(object sender, SliderPositionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Render the specified context.
		/// </summary>
		/// <param name="context">Context.</param>
		public override void Render(RenderingContext context)
		{
			builder.Clear();

			if (slider is object)
			{
				StateManager.GetValue(mixtureState, out float currentMixture);

				slider.Value = currentMixture;

				var temp = new StringBuilder();

				temp.Clear();
				// Truncated, not rounded: 0.876 shows as 87, and the button reads "MIXTURE" over
				// "87%".
				temp.AppendDecimal((long)(int)(currentMixture * 100), 0);
				slider.Text = temp.ToString();

				temp.Clear();
				temp.Append("MIXTURE\n");
				temp.AppendDecimal((long)(int)(currentMixture * 100), 0);
				temp.Append("%");
				this.Text = temp.ToString();
			}

			base.Render(context);
		}
	}

	public class MixtureSlider : Slider
	{
		public override void Render(RenderingContext context)
		{
			base.Render(context);
		}

		protected override void RenderTrack(RenderingContext context)
		{
			var outerColor = new Color(0, 0, 0, 0.75f);
			var innerColor = new Color(0.2f, 0.2f, 0.2f, 0.4f);

			context.DrawRectangle(this.TransformedBounds, outerColor, Color.Transparent);

			var sliderPadding = (UIUtils.ScaleValue(ScalingType.Dpi, 30) / 5);


			var innerRect = this.TransformedBounds;
			// The inner channel is inset by the thumb's padding, 6 at a scaled size of 30, leaving
			// a dark border.
			innerRect.Inflate(-sliderPadding, -sliderPadding);

			context.DrawRectangle(innerRect, innerColor, Color.Transparent);
		}

		protected override void RenderThumb(RenderingContext context)
		{
			int size = UIUtils.ScaleValue(ScalingType.Dpi, 30);
			var sliderPadding = (size / 5);
			var thumbRect = this.thumbBounds;
			// The thumb uses the same inset and shows the whole percentage that
			// MixtureControl.Render puts in Text.
			thumbRect.Inflate(-sliderPadding, -sliderPadding);

			context.DrawRectangle(thumbRect, Color.Orange, Color.Transparent);

			if (!string.IsNullOrEmpty(Text))
				context.DrawString(Text, ref thumbRect, Font, Color.White, VerticalAlignment.Center, HorizontalAlignment.Center, true, true, true);
		}
	}
}
