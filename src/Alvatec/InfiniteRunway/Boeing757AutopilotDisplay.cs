/*
 * Draws the autopilot window readout for one selected section: target speed, heading, vertical
 * speed or altitude, the nav 1 course, or the nav 1 frequency. Create registers per-instance on,
 * booted and section states and resolves the power input handles. Update reads those states,
 * decides power from input voltage, publishes the on flag, resolves the shared autopilot and nav
 * handles once and, if powered, fills the background and draws the value chosen by the stored
 * section integer. Values pass through FlightSimUtils conversions or MathHelper.ToDegrees and are
 * rounded before display. Destroy clears only the shared handles, so the next Update resolves them
 * again.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing757AutopilotDisplay
    {
        enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// Each member's position matches the integer stored in autopilot_section, from 0 for speed
        /// to 5 for the frequency; any other number draws only the background.
        /// </summary>
        enum Section
        {
            Speed,
            Hdg,
            Vs,
            Alt,
            Course,
            ILSFrequency
        }

        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;

            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }

            /// <summary>
            /// Holds the section number; Update copies it into AutopilotSection on each call.
            /// </summary>
            public StateHandle AutopilotSectionState;
            public int AutopilotSection;
        }

        /// <summary>
        /// Font ids; Update fetches all four from rc on every call rather than caching them.
        /// </summary>
        private static int fontB61216;
        private static int fontRenleLix12;
        private static int fontLcd;
        private static int fontLcdSmall;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register($"{name}/on", false);
            states[(int)handle].IsBootedState = StateManager.Register($"{name}/isbooted", false);
            states[(int)handle].AutopilotSectionState = StateManager.Register($"{name}/autopilot_section", 0);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (var i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle($"{input}/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle($"{input}/amp_draw");
            }
        }

        /// <summary>
        /// The unit is powered only when the highest input voltage exceeds 23, so with no inputs
        /// the maximum stays 0 and it is off; an off-to-on change resets BootTime, and a booted
        /// state pins it at float.MaxValue.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            var on = false;

            var voltage = 0f;
            for (var i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float value);
                voltage = Math.Max(value, voltage);
            }

            state.Voltage = voltage;
            if (state.Voltage > 23f)
                on = true;

            if (!on)
            {
                state.IsOn = false;
                state.IsBooted = false;
            } else
            {
                if (state.IsOn == false)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2f;
            }

            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Shared by every instance; Invalid means not yet resolved, and each drawing branch checks
        /// its own handle before reading it.
        /// </summary>
        private static StateHandle autopilotAltitudeTargetState = StateHandle.Invalid;
        private static StateHandle autopilotHeadingTargetState = StateHandle.Invalid;
        private static StateHandle autopilotHeadingOnState = StateHandle.Invalid;
        private static StateHandle autopilotAltitudeOnState = StateHandle.Invalid;
        private static StateHandle autopilotOnState = StateHandle.Invalid;
        private static StateHandle autopilotSpeedTargetState = StateHandle.Invalid;
        private static StateHandle autopilotSpeedOnState = StateHandle.Invalid;
        private static StateHandle autopilotSpeedModeState = StateHandle.Invalid;
        private static StateHandle autopilotVSOnState = StateHandle.Invalid;
        private static StateHandle autopilotVSTargetState = StateHandle.Invalid;

        private static StateHandle nav1CourseState = StateHandle.Invalid;
        private static StateHandle nav1FrequencyState = StateHandle.Invalid;

        /// <summary>
        /// Indexed by (int)handle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];
        private static StringBuilder stringBuilder = new StringBuilder();

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];
            // These loads come before CheckPowerStatus so it sees the previous on state and can
            // detect an off-to-on change.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Only the altitude handle gates this block, so if it stays Invalid every lookup
            // repeats on the next call.
            if (autopilotAltitudeTargetState == StateHandle.Invalid)
            {
                autopilotAltitudeTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/target");
                autopilotHeadingTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/target");
                autopilotSpeedTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/target");
                autopilotSpeedModeState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/mode");
                autopilotAltitudeOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/on");
                autopilotHeadingOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/on");
                autopilotSpeedOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/on");
                autopilotVSOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/vs/on");
                autopilotVSTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/vs/target");
                autopilotOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/on");

                nav1CourseState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/course");
                nav1FrequencyState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/frequency");
            }

            fontB61216 = rc.GetFont("B612-Regular", 16);
            fontRenleLix12 = rc.GetFont("RenleLix", 12);
            fontLcd = rc.GetFont("alarm clock.ttf", 40);
            fontLcdSmall = rc.GetFont("alarm clock.ttf", 19);

            // When unpowered nothing is drawn, not even the background.
            if (!states[(int)handle].IsOn)
                return;

            var background = new Color(20, 14, 18);
            var accent = new Color(255, 239, 200);
            var rect = new Rectangle(0, 0, width, height);
            rc.DrawRectangle(rect, background, Color.Transparent, 1f);

            // With an Invalid section handle only the background is shown.
            if (state.AutopilotSectionState == StateHandle.Invalid)
                return;

            StateManager.GetValue(state.AutopilotSectionState, out state.AutopilotSection);

            var fontB6128 = rc.GetFont("B612-Regular", 8);

            if (state.AutopilotSection == (int)Section.Speed)
            {
                if (autopilotSpeedTargetState != StateHandle.Invalid && autopilotSpeedModeState != StateHandle.Invalid)
                {
                    // Mode 0 shows the target as whole knots; any other mode appends the raw value
                    // as fixed point with 2 as the digit argument.
                    StateManager.GetValue(autopilotSpeedModeState, out int mode);

                    StateManager.GetValue(autopilotSpeedTargetState, out float spd);

                    stringBuilder.Clear();

                    if (mode == 0)
                    {
                        // Math.Round on a double rounds halves to even, so 249.5 becomes 250 and
                        // 250.5 also becomes 250.
                        var speed = (long)Math.Round(FlightSimUtils.ConvertMetersPerSecToKnots(spd));
                        // Speeds of 1000 or more do not fit the three-digit field, so 0 is
                        // appended instead.
                        if (speed >= 1000)
                        {
                            stringBuilder.AppendDecimal(0, 3, false);
                        } else
                        {
                            stringBuilder.AppendDecimal(speed, 3, false);
                        }
                        rc.DrawString(stringBuilder, (float)(rect.X), (float)rect.Y + 2, (float)(rect.Width - 5), (float)(rect.Height), fontB61216, accent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    }
                    else
                    {
                        stringBuilder.AppendFixedPoint(spd, 2);
                        rc.DrawString(stringBuilder, (float)(rect.X), (float)rect.Y+2, (float)(rect.Width -5), (float)(rect.Height), fontB61216, accent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    }
                }
            } else if (state.AutopilotSection == (int)Section.Hdg)
            {
                stringBuilder.Clear();
                if(autopilotHeadingTargetState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotHeadingTargetState, out float hdg);
                    // Radians become degrees and are then rounded: 1.5708 gives about 90.0 and so
                    // 90, and a value just under 2π rounds to 360, which is shown unchanged.
                    var heading = (long)Math.Round(MathHelper.ToDegrees(hdg));

                    stringBuilder.AppendDecimal(heading, 3, false);


                    rc.DrawString(stringBuilder, (float)(rect.X), (float)rect.Y+2, (float)(rect.Width-5), (float)(rect.Height), fontB61216, accent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            } else if (state.AutopilotSection == (int)Section.Vs)
            {
                stringBuilder.Clear();
                if (autopilotVSTargetState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotVSTargetState, out float vs);
                    vs = FlightSimUtils.ConvertMetersToFeet(vs);
                    // The value in feet is rounded to the nearest hundred: 1234 gives 12.34,
                    // rounded to 12 and shown as 1200; 1250 gives 12.5, which rounds to even, so
                    // also 1200; -1260 gives -12.6, rounded to -13 and shown as -1300.
                    vs = (float)Math.Round(vs / 100) * 100;

                    stringBuilder.AppendDecimal((long)vs, 0, false);

                    // Vertical speed and altitude are right-aligned, while the other sections are
                    // centered.
                    rc.DrawString(stringBuilder, (float)(rect.X), (float)rect.Y + 2, (float)(rect.Width - 5), (float)(rect.Height), fontB61216, accent, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                }
            } else if (state.AutopilotSection == (int)Section.Alt)
            {
                stringBuilder.Clear();
                if(autopilotAltitudeTargetState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotAltitudeTargetState, out float alt);

                    stringBuilder.AppendDecimal((long)Math.Round(FlightSimUtils.ConvertMetersToFeet(alt)), 0, false);
                }

                // This draw sits outside the handle check, so with an Invalid altitude handle the
                // cleared, empty buffer is drawn.
                rc.DrawString(stringBuilder, (float)rect.X, (float)rect.Y + 2, (float)(rect.Width - 5), (float)(rect.Height), fontB61216, accent, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            } else if (state.AutopilotSection == (int)Section.Course)
            {
                stringBuilder.Clear();
                if (nav1CourseState != StateHandle.Invalid)
                {
                    StateManager.GetValue(nav1CourseState, out float course);
                    // Same conversion as heading: degrees rounded with ties to even and shown with
                    // 3 as the digit argument.
                    var crs = (long)Math.Round(MathHelper.ToDegrees(course));
                    stringBuilder.AppendDecimal(crs, 3, false);
                    rc.DrawString(stringBuilder, (float)(rect.X), (float)rect.Y + 2, (float)(rect.Width - 5), (float)(rect.Height), fontB61216, accent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            } else if (state.AutopilotSection == (int)Section.ILSFrequency)
            {
                stringBuilder.Clear();
                if(nav1FrequencyState != StateHandle.Invalid)
                {
                    // The initial 11200 is overwritten by the out argument, so only a stored 0
                    // brings back the default.
                    int freq = 11200;
                    StateManager.GetValue(nav1FrequencyState, out freq);
                    if (freq == 0)
                        freq = 11200; // 112.00
                    // Hundredths become megahertz, so 10990 becomes 109.9, appended with 2 as the
                    // digit argument.
                    stringBuilder.AppendFixedPoint(freq/100f, 2);
                    rc.DrawString(stringBuilder, (float)(rect.X), (float)rect.Y + 2, (float)(rect.Width - 5), (float)(rect.Height), fontB61216, accent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
        }

        /// <summary>
        /// Resets only the shared handles; the instance's registered states and its array slot stay
        /// as they are.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            autopilotAltitudeTargetState = StateHandle.Invalid;
            autopilotHeadingTargetState = StateHandle.Invalid;
            autopilotHeadingOnState = StateHandle.Invalid;
            autopilotAltitudeOnState = StateHandle.Invalid;
            autopilotOnState = StateHandle.Invalid;
            autopilotSpeedTargetState = StateHandle.Invalid;
            autopilotSpeedOnState = StateHandle.Invalid;
            autopilotSpeedModeState = StateHandle.Invalid;
            autopilotVSOnState = StateHandle.Invalid;
            autopilotVSTargetState = StateHandle.Invalid;

            nav1CourseState = StateHandle.Invalid;
            nav1FrequencyState = StateHandle.Invalid;
        }
    }
}
