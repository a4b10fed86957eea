/*
 * A vertical rudder slider: a touch inside the bounds turns the finger's height into a deflection
 * in [-1, 1], stores it in lastRudderPosition and raises RudderPositionChanged with the deflection
 * mapped to [0, 1]; release reports the centre. Update turns either the aircraft's rudder control
 * value, when manipulation is disabled, or the stored deflection into goalHeight. RenderThumb
 * draws a rounded thumb and a grey overlay whose offset depends on goalHeight, hover state and
 * Enabled. RudderValue lets outside code set the deflection directly.
 */
using Alvatec.Framework;
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class RudderSlider : MiddleSnapSlider
    {
        public event EventHandler<SliderPositionChangedEventArgs> RudderPositionChanged;

        /// <summary>
        /// Deflection in [-1, 1], read by Update and RenderThumb and written by the touch handlers
        /// and RudderValue.
        /// </summary>
        float lastRudderPosition;

        bool isBraking;

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            if (!IsManipulationEnabled) return;

            e.Handled = true;
            var point = TranslatePointToLocal(e.Location);
            var rect = GetBounds();

            var oldIsMouseOver = IsMouseOver;
            var oldValue = Value;
            if (rect.Contains((int)point.X, (int)point.Y))
            {
                // Deflection is -(y / height - 0.5) * sliderRange clamped to [-1, 1], positive
                // above the centre; the event value is 0.5 + deflection / 2. Example: height 100,
                // y 25, sliderRange 2 give deflection 0.5 and event value 0.75. The assignment
                // sits inside the event arguments, so lastRudderPosition changes only when a
                // handler is attached.
                if (RudderPositionChanged != null)
                    RudderPositionChanged(this, new SliderPositionChangedEventArgs(Math.Min(1.0f, 0.5f + ((lastRudderPosition = Math.Max(-1.0f, Math.Min(1.0f, (float)(-((point.Y * (1.0f / rect.Height)) - 0.5) * sliderRange)))) / 2), minimumValue, maximumValue)));

                IsMouseOver = true;
            }

            if (IsMouseOver != oldIsMouseOver)
                OnMouseOverChanged();
            if (Value.CompareTo(oldValue) != 0)
                OnValueChanged();
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            if (!IsManipulationEnabled) return;
            e.Handled = true;

            var point = TranslatePointToLocal(e.Location);
            var rect = GetBounds();

            var oldIsMouseOver = IsMouseOver;
            var oldValue = Value;
            if (rect.Contains((int)point.X, (int)point.Y))
            {
                // Same mapping as a press, so dragging keeps updating the stored deflection and
                // the event while the finger stays inside the bounds.
                if (RudderPositionChanged != null)
                    RudderPositionChanged(this, new SliderPositionChangedEventArgs(Math.Min(1.0f, 0.5f + ((lastRudderPosition = Math.Max(-1.0f, Math.Min(1.0f, (float)(-((point.Y * (1.0f / rect.Height)) - 0.5) * sliderRange)))) / 2), minimumValue, maximumValue)));

                IsMouseOver = true;
            }

            if (IsMouseOver != oldIsMouseOver)
                OnMouseOverChanged();
            if (Value.CompareTo(oldValue) != 0)
                OnValueChanged();
        }

        /// <summary>
        /// Release skips the IsManipulationEnabled check; inside the bounds it reports 0.5 and
        /// clears the hover flag, and outside it changes nothing.
        /// </summary>
        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            e.Handled = true;
            var point = TranslatePointToLocal(e.Location);
            var rect = GetBounds();

            var oldIsMouseOver = IsMouseOver;
            var oldValue = Value;
            if (rect.Contains((int)point.X, (int)point.Y))
            {
                // Centring also happens inside the event arguments, so with no handler the stored
                // deflection keeps its last value.
                if (RudderPositionChanged != null)
                    RudderPositionChanged(this, new SliderPositionChangedEventArgs(Math.Min(1.0f, 0.5f + ((lastRudderPosition = 0) / 2), minimumValue, maximumValue)));

                IsMouseOver = false;
            }

            if (IsMouseOver != oldIsMouseOver)
                OnMouseOverChanged();
            if (Value.CompareTo(oldValue) != 0)
                OnValueChanged();
        }

        public float RudderValue
        {
            set
            {
                lastRudderPosition = value;
            }
        }

        protected override void RenderThumb(RenderingContext context)
        {
            if (Enabled)
            {
                if (IsMouseOver)
                {
                    // This local shadows the originalHeight field used by Update and holds a third
                    // of goalHeight.
                    var originalHeight = (int)(goalHeight / 3);
                    // Grows with the deflection: goalHeight 90 gives 30, deflection 0.5 adds 15
                    // for 45, the next step trims it to 43, and the gap is 90 - 43 = 47.
                    var newHeight = originalHeight + (int)(Math.Abs(lastRudderPosition) * originalHeight);

                    newHeight = Math.Max(2, newHeight - 2);

                    int gap = goalHeight - Convert.ToInt32(newHeight);

                    var trackvertex = context.GenerateVerticesRoundRect(new Rectangle(
                            (int)((Bounds.Width - (goalWidth - 2)) / 2) + (thumbWidth / 2),
                            0,
                            goalWidth - 2,
                            originalHeight/2,
                            originalHeight));
                    context.DrawEffect(context.backgroundEffect, new VertexPositionColor[][] { trackvertex }, ThumbColor);

                    context.DrawEffect(context.backgroundEffect, new VertexPositionColor[][] { trackvertex }, new Color(200,200,200,150), gap, 0);
                }
                else
                {
                    // With the deflection at most 1, the maximum is goalHeight / 3 once goalHeight
                    // is 3 or more; goalHeight 90 gives a gap of 60.
                    int gap = goalHeight - Convert.ToInt32(Math.Max(Math.Abs(lastRudderPosition), goalHeight/3));
                    var trackvertex = context.GenerateVerticesRoundRect(new Rectangle(
                            0,
                            0,
                            goalWidth - 2,
                            goalHeight,
                            (int)(goalHeight/3)));
                    context.DrawEffect(context.backgroundEffect, new VertexPositionColor[][] { trackvertex }, ThumbColor);

                    context.DrawEffect(context.backgroundEffect, new VertexPositionColor[][] { trackvertex }, new Color(200, 200, 200, 150), gap, 0);
                }
            }
            else
            {
                var trackvertex = context.GenerateVerticesRoundRect(new Rectangle(
                        0,
                        0,
                        goalWidth - 2,
                        goalHeight,
                        goalHeight));

                context.DrawEffect(context.backgroundEffect, new VertexPositionColor[][] { trackvertex }, ThumbColor);

                // When disabled the thumb is drawn in ThumbColor and then again in grey with no
                // offset.
                context.DrawEffect(context.backgroundEffect, new VertexPositionColor[][] { trackvertex }, Color.Gray);
            }
        }

        public override void Update(float dt)
        {
            // Any value other than exactly 0.5 counts as braking.
            isBraking = Value.CompareTo(0.5f) != 0;

            // Both branches give originalHeight * (1 + rudder value); for example originalHeight
            // 40 and rudder -0.25 give 30.
            if (!IsManipulationEnabled)
            {
                if (Game.Aircraft.RudderControl.Value < 0)
                {
                    goalHeight = (int)(originalHeight - (-Game.Aircraft.RudderControl.Value * originalHeight));
                }
                else
                {
                    goalHeight = (int)(originalHeight + (Game.Aircraft.RudderControl.Value * originalHeight));
                }
            }
            else
            {
                // Under manipulation the stored deflection drives the height the same way: -1
                // gives 0 and 1 gives twice originalHeight.
                if (!isBraking)
                    goalHeight = (int)(originalHeight + (lastRudderPosition * originalHeight));
                else
                    goalHeight = (int)(originalHeight + (lastRudderPosition * originalHeight));
            }

            goalWidth = originalWidth;

            base.Update(dt);
        }
    }
}
