using System;
using System.Linq;
using Microsoft.Xna.Framework;

#if __WINDOWS__
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
#endif

#if __IPHONE__
using UIKit;
using Alvatec.iPhone;
#endif

using Alvatec.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A finger tappable slider control that pops in from the side of the device.
    /// </summary>
    public class PopInSlider : UIControl
    {
        protected bool showSlider;
        protected Color outline;
        protected Color backgroundColor;
        private double value;
        private double defaultValue = -1, minValue = 0, maxValue = 100;
        private double sliderCenter;
        private double speedFactor = .2;
        private bool invertControl, mouseDown;
        private bool showSidePreview;
        private bool showSideText;
        string text;

        public double Value
        {
            set
            {
                if (value != this.value)
                {
                    if (value < minValue) value = minValue;
                    if (value > maxValue) value = maxValue;
                    this.value = value;
                    OnValueChanged();
                    if (this.value == minValue)
                    {
                        if (FlippedDown != null) FlippedDown(this, new EventArgs());
                    }
                    else if (this.value == maxValue)
                    {
                        if (FlippedUp != null) FlippedUp(this, new EventArgs());
                    }
                }
            }
        }

        public double Percentage
        {
            set
            {
                Value = minValue + (maxValue - minValue) * value;
            }
        }

        public double MaxValue { set { maxValue = value; } }
        public double MinValue { set { minValue = value; } }
        public double DefaultValue { set { defaultValue = value; } }
        public double SpeedFactor { set { speedFactor = value; } }
        public bool InvertControl { set { invertControl = value; } }
        public bool ShowSidePreview { set { showSidePreview = value; } }
        public bool ShowSideText { set { showSideText = value; } }


        public event EventHandler ValueChanged = delegate { };
        public event EventHandler FlippedUp = delegate { };
        public event EventHandler FlippedDown = delegate { };

        int sliderWidth;
        int margin;
        int sliderSize;

        public string Text
        {
            set
            {
                text = value;
            }
        }

        public PopInSlider()
		{
			showSlider = false;
		}

		internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            mouseDown = true;
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            double curValue = this.value;
            if (invertControl)
                curValue -= e.PositionDelta.Y * speedFactor;
            else curValue += e.PositionDelta.Y * speedFactor;
            this.Value = curValue;
        }

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            mouseDown = false;
        }

        public override void Update(float p)
        {
        }

        public override void Render(RenderingContext context)
        {
			context.currentFXParameters.Texture = null;
			context.currentFXParameters.Colour = new Microsoft.Xna.Framework.Color(40, 40, 40, 128);

			context.Draw(new Rectangle(absoluteBounds.X, absoluteBounds.Y, absoluteBounds.Width - (int)(absoluteBounds.Width * .3), absoluteBounds.Height));
        }
    }
}
