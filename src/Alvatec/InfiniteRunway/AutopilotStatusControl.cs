/*
 * A Grid for the autopilot's status: it holds text blocks for speed, altitude, vertical speed and
 * heading, labels for the on and off states, and one format template per target value. It also
 * keeps colours, a margin, width and height figures, and one change field per target. Dispose
 * takes the control's four handlers off the target change events of the autopilot that
 * AirportEnvironment holds, and then lets the base grid dispose.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public class AutopilotStatusControl : Grid
    {
        private TextBlock speedTextBlock;
        private TextBlock altitudeTextBlock;
        private TextBlock vsTextBlock;
        private TextBlock headingTextBlock;

        private Autopilot autopilot;
        /// <summary>
        /// Status labels for the off and on states of the autopilot.
        /// </summary>
        private const string AutopilotOffString = "AUTOPILOT: OFF";
        private const string AutopilotString = "AUTOPILOT: ON";
        /// <summary>
        /// Composite format templates with one placeholder each: altitude in feet, heading in
        /// degrees, vertical speed in feet per minute and speed in knots.
        /// </summary>
        private const string AutopilotAltString = "{0}ft";
        private const string AutopilotHdgString = "{0}°";
        private const string AutopilotVSString = "{0}ft/mn";
        private const string AutopilotSpeedString = "{0}kts";

        private int totalHeight;
        private int maxWidth;
        private int tmpMaxWidth;
        private int margin;
        private Color onColor;
        private Color offColor;
        private Color changeColor;

        private int lastAltitudeChange,lastClimbRateChange,lastHeadingChange,lastSpeedChange;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AutopilotStatusControl()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Autopilot_TargetSpeedChanged(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Autopilot_TargetHeadingChanged(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Autopilot_TargetClimbRateChanged(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Autopilot_TargetAltitudeChanged(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            // The handlers come off the autopilot that AirportEnvironment holds, not off the
            // autopilot field, so that object keeps no reference to this control once it is
            // disposed.
            AirportEnvironment.Autopilot.TargetAltitudeChanged -= Autopilot_TargetAltitudeChanged;
            AirportEnvironment.Autopilot.TargetClimbRateChanged -= Autopilot_TargetClimbRateChanged;
            AirportEnvironment.Autopilot.TargetHeadingChanged -= Autopilot_TargetHeadingChanged;
            AirportEnvironment.Autopilot.TargetSpeedChanged -= Autopilot_TargetSpeedChanged;

            base.Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(RenderingContext context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddString(RenderingContext context, string str, bool state)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddString(RenderingContext context, string str, bool state, int timeSinceLastChange)
        {
        }
    }
}
