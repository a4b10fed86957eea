/*
 * A throttle slider whose range runs from minus the reverse power states, when reverse thrust is
 * allowed, or 0, up to the maximum power states. Pressing shows a fully opaque flyout, releasing
 * sets its target opacity to 0, and Update fades toward the target while resizing the thumb from
 * Value and the reverse-throttle state. In manual flight Update turns manipulation off while
 * autothrottle is on. FlyoutText and DefaultValue set the flyout text, the latter by formatting
 * the stored template with a value.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class ThrottleSlider : SimpleSlider
    {
        bool hasReverseThrust;

        float targetAlpha;
        float currentAlpha;
        float currentValue;

        string flyoutText;

        public bool HasReverseThrust
        {
            set 
            {
                hasReverseThrust = value;
                UpdateMinMax();
            }
        }

        private void UpdateMinMax()
        {
            // Reads the aircraft dynamics, so Game.Aircraft must exist when this runs; 2 reverse
            // states and 10 power states give -2 to 10, or 0 to 10 without reverse.
            minimumValue = hasReverseThrust ? -Game.Aircraft.Dynamics.MaxReversePowerStates : 0;
            maximumValue = Game.Aircraft.Dynamics.MaxPowerStates;

            UpdateTouchBounds();
        }

        /// <summary>
        /// The offsets (Bounds size minus the same size) / 2 are 0, so the kept Left or Top stays
        /// put. Horizontal example: height 100, thumbHeight 20, delta 4 give h2 68 and top 64 minus
        /// 4 * Value / maximumValue, so Value 5 of 10 gives 62; vertical scales the delta by Value
        /// without dividing.
        /// </summary>
        protected override void UpdateTouchBounds()
        {
            switch (Orientation)
            {
                case Framework.Orientation.Horizontal:
                    var w2 = Bounds.Width;
                    var h2 = Bounds.Height - ((thumbHeight-thumbTouchDeltaSize) * 2);
                    touchBounds = new Rectangle(touchBounds.Left + ((Bounds.Width - w2) / 2), (h2 - thumbTouchDeltaSize) - (int)(thumbTouchDeltaSize * (Value / maximumValue)), w2, thumbHeight);
                    break;
                case Framework.Orientation.Vertical:
                    var w = Bounds.Width - ((thumbWidth-thumbTouchDeltaSize) * 2);
                    var h = Bounds.Height;
                    touchBounds = new Rectangle((w - thumbTouchDeltaSize) - (int)(thumbTouchDeltaSize * Value), touchBounds.Top + ((Bounds.Height - h) / 2), Bounds.Width, thumbHeight);
                    break;
            }
        }

        public float DefaultValue
        {
            set
            {
                // Formatting only happens when the text holds a '{'; plain text like "Throttles"
                // is never formatted.
                if (flyoutText.IndexOf("{") != -1)
                {
                    // The formatted text replaces the template through FlyoutText, so a second
                    // call formats nothing unless the result still holds a '{'.
                    FlyoutText = string.Format(flyoutText, value);
                }
            }
        }

        public ThrottleSlider()
            : base()
        {
            FontSizeProportion = 0.0225f;
            FontFaceProportion = "Gotham LightItalic";

            // Runs before the thumb sizes below are set; OnFingerPressed calls it again with the
            // current sizes.
            UpdateMinMax();

            flyoutText = "Throttles";
            // The thumb starts at twice the goal size in each direction.
            thumbHeight = goalHeight*2;
            thumbWidth = goalWidth*2;
            currentThumbWidth = thumbWidth;

            foreground = ThumbColor;

            cascadeData = true;
        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            if (IsManipulationEnabled)
            {
                // A press snaps the flyout to full opacity with no fade-in.
                flyoutValue = Value;
                showFlyout = true;
                currentAlpha = 1.0f;
                targetAlpha = 1.0f;

                UpdateMinMax();
            }

            base.OnFingerPressed(e);
        }

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            if (IsManipulationEnabled)
            {
                targetAlpha = 0.0f;
            }

            base.OnFingerReleased(e);
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }


        protected override void RenderThumb(RenderingContext context)
        {
            if (IsManipulationEnabled)
            {
                if (IsMouseOver)
                {
                    if (Orientation == Framework.Orientation.Horizontal)
                    {
                        // Example: goalHeight 30 and value 5 give max(5, 10) and a gap of 20;
                        // value 12 gives a gap of 18.
                        int gap = goalHeight - Convert.ToInt32(Math.Max(Math.Abs(currentValue), goalHeight / 3));

                        // Scaled by progress here and halved again when used as the left edge; a
                        // hovered vertical slider draws no thumb in this method.
                        float x = (Bounds.Width - (goalWidth - 2)) * (float)progress;

                        var trackvertex = context.GenerateVerticesRoundRect(new Rectangle(
                                (int)(x / 2),
                                0,
                                goalWidth - 2,
                                goalHeight,
                                (int)(goalHeight / 3)));
                        context.DrawEffect(context.backgroundEffect, new VertexPositionColor[][] { trackvertex }, ThumbColor);

                        context.DrawEffect(context.backgroundEffect, new VertexPositionColor[][] { trackvertex }, new Color(200, 200, 200, 150), gap, 0);
                    }
                }
                else
                {
                    base.RenderThumb(context);
                }
            }
            else
            {
                base.RenderThumb(context);
            }
        }

        public override void Update(float dt)
        {
            if (IsManipulationEnabled)
            {
                float currentOrientation = Value;
                currentValue = currentOrientation;

                // This sits inside the IsManipulationEnabled block, so once it turns manipulation
                // off this Update does not turn it back on.
                if (Game.Aircraft.FlightMode == FlightMode.Manual)
                    manipulationEnabled = !Game.Aircraft.IsAutothrottleOn();

                switch (Orientation)
                {
                    case Alvatec.Framework.Orientation.Horizontal:
                        if (((Core.AircraftDynamics)(Game.Aircraft.Dynamics)).ReverseThrottle)
                            goalHeight = (int)(70 * sizeProporton);
                        else if (Value < 0)
                        {
                            // Reverse shrinks the height toward the reverse limit: 2 reverse
                            // states, Value -1 and originalHeight 40 give 20.
                            goalHeight = (int)(((Game.Aircraft.Dynamics.MaxReversePowerStates - -Value) / Game.Aircraft.Dynamics.MaxReversePowerStates) * originalHeight);
                        }
                        else
                        {
                            goalHeight = (int)(((Value) / Game.Aircraft.Dynamics.MaxPowerStates) * originalHeight);
                        }
                        goalWidth = originalWidth;
                        break;
                    default:
                        // The vertical case leaves Value as stored; the width formula below inverts it.
                        if (((Core.AircraftDynamics)(Game.Aircraft.Dynamics)).ReverseThrottle)
                            goalWidth = (int)(70 * sizeProporton);
                        else if (Value < 0)
                        {
                            goalWidth = (int)(((Game.Aircraft.Dynamics.MaxReversePowerStates - -Value) / Game.Aircraft.Dynamics.MaxReversePowerStates) * originalWidth);
                        }
                        else
                        {
                            // Example: 10 power states, Value 2.5 and originalWidth 80 give 60;
                            // Value 0 gives the full width.
                            goalWidth = (int)((1 - (Value) / Game.Aircraft.Dynamics.MaxPowerStates) * originalWidth);
                        }
                        goalHeight = originalHeight;
                        break;
                }

                flyoutValue = Value;

                if (showFlyout && flyoutValue != lastFlyoutValue)
                {
                    UpdateFlyoutBufferCache();
                    lastFlyoutValue = flyoutValue;
                }
                // Moves a fraction dt / fade seconds of the way to the target and clamps to [0,
                // 1]; with a 500 ms fade and dt 0.1, opacity 1 fading to 0 becomes 0.8.
                currentAlpha = Math.Max(0, Math.Min(1, currentAlpha + ((targetAlpha - currentAlpha) * dt / (normalFlyoutFadeTime / 1000))));
                flyoutOpacity = currentAlpha;

                // The outline is shown only at exactly zero throttle.
                if (flyoutValue == 0)
                {
                    thumbStyle.Outline = ThumbColor;
                }
                else
                    thumbStyle.Outline = Color.Transparent;

                if (Orientation == Orientation.Vertical)
                {
                    // Closes a dt * 10 share of the gap each update, truncated to int: width 40,
                    // goal 20 and dt 0.016 give 36.8, stored as 36.
                    currentThumbWidth=(int)(currentThumbWidth + ((goalWidth - currentThumbWidth) * dt * 10));
                    thumbHeight = goalHeight*2;
                }
                else
                {
                    currentThumbWidth=(int)(currentThumbWidth + ((goalHeight - currentThumbWidth) * dt * 10));
                    thumbWidth = goalWidth*2;
                }
            }

            base.Update(dt);
        }

        public string FlyoutText
        {
            set
            {
                flyoutText = value;
                // The buffer is dropped so it does not hold text built from the previous string.
                flyoutBuffer = null;
            }
        }
    }
}
