/*
 * A ValueKnobControl subclass for one autopilot setting, chosen by AutopilotItem, and tied to an
 * Autopilot object through a write-only property. It overrides the knob base's value update,
 * button and text drawing, tap, checked-state, value-updated, update and dispose hooks. It also
 * has an EventHandler-shaped method for speed-hold mode changes. A StringBuilder is exposed
 * through UnitlessText.
 */
namespace Alvatec.InfiniteRunway
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;
    using Alvatec.Framework;
    using Alvatec.RenleLix;
    using Alvatec.RenleLix.Aircraft;
    using Alvatec.RenleLix.UI;
    using Alvatec.InfiniteRunway;
    using Alvatec.InfiniteRunway.Core;
    using Alvatec.InfiniteRunway.Gfx;
    using Alvatec.InfiniteRunway.UI;
    using Alvatec.Terrain;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    
    public class AutopilotKnob : ValueKnobControl
    {
        StringBuilder builder;

        Autopilot autoPilot;

        /// <summary>
        /// Until AutopilotControl is set, this field holds Altitude, the enum's first member and
        /// value 0.
        /// </summary>
        AutopilotItem autoPilotControl;

        /// <summary>
        /// Members take the implicit values 0 to 3 in declaration order. Inserting a member shifts
        /// the value of every member after it.
        /// </summary>
        public enum AutopilotItem
        {
            Altitude,
            Heading,
            VerticalSpeed,
            Speed
        }

        public StringBuilder UnitlessText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the builder itself, not a string. Every reader shares this one instance
                // and sees its contents as they are at the moment of reading.
                return this.builder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
            }
        }

        public Autopilot Autopilot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        public AutopilotItem AutopilotControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AutopilotKnob()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
        }

        /// <summary>
        /// Has the EventHandler signature, so it can subscribe to any event of that delegate type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AutoPilot_SpeedHoldModeChanged(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UpdateValue(float newInterval)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RenderButton(RenderingContext context, ref Rectangle bounds)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DrawText(RenderingContext context, ref Rectangle localBounds, ref Color foreground)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnTap(TouchActionEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void UpdateCheckedState()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnValueUpdated()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(float p)
        {
        }
    }
}
