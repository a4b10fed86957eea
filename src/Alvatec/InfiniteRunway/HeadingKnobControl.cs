/*
 * Turns a heading knob's degree value into radians in shared state and rebuilds the knob's label
 * and popout text from that state in rounded whole degrees.
 */
using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public class HeadingKnobControl : ValueKnobControl
    {
        public string StateBingingPath { get; internal set; }
        private string uiName;

        public HeadingKnobControl(string uiName)
        {
            StopValues = new float[] { 1, 5, 10, 20 };
            PopoutAlignment = JogAlignment.Left;
            EnableSwipe = true;
            ShowText = true;
            Value = 0;
            this.uiName = uiName;
        }

        protected override void OnValueUpdated()
        {
            // Values above 360 wrap by modulo, so 370 becomes 10, while negative values gain one
            // turn, so -10 becomes 350; exactly 360 is left as is.
            if(Value > 360)
            {
                Value = Value % 360;
            }
            else if(Value < 0)
            {
                Value = 360 + Value;
            }

            var value = MathHelperD.ToRadians(Value);
            StateManager.SetValue(StateBindingHandle, (float)value);         
        }

        protected override void UpdateControlStateFromBinding()
        {
            StateManager.GetValue(StateBindingHandle, out float value);


            // A negative stored angle gains a full turn of 2π, so -π/2 reads back as 3π/2, which
            // is 270°.
            if (value < 0)
            {
                value = (float)(2 * Math.PI) + value;
            }

            var headingDegrees = (float)MathHelperD.ToDegrees(value);
            headingDegrees = (float)Math.Round(headingDegrees);

            PopoutText.Clear();
            PopoutText.AppendFormat("{0}°", headingDegrees);

            Text.Clear();
            Text.AppendFormat("{0}\n", uiName);
            // The main label shows a rounded 0 as 360, while the popout text above keeps 0.
            Text.AppendFormat("{0}°", headingDegrees == 0 ? 360 : headingDegrees);

            base.UpdateControlStateFromBinding();
        }


        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }     
    }
}
