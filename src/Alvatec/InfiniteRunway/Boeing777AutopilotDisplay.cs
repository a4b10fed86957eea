/*
 * Renders one autopilot target for a panel instrument as a right-aligned numeric value, chosen by
 * the instrument's integer section state. Speed, heading and vertical speed also get a small label
 * in the top-left corner. Create sets up the instrument's slot in states with its registered
 * entries and power-input handles. Each frame, Update re-evaluates power, writes the on flag back,
 * lazily resolves the shared autopilot handles and draws. The autopilot handles are static, so all
 * instruments of this class use the same ones, and Destroy clears them for all.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing777AutopilotDisplay
    {

        static int fontB61216;
        static int fontRenleLix12;
        static int fontLcd;
        static int fontLcdSmall;

        /// <summary>
        /// Values of the autopilot_section entry: 0 speed, 1 heading, 2 vertical speed, 3 altitude.
        /// Any other value leaves only the background.
        /// </summary>
        enum Section
        {
            Speed,
            Hdg,
            Vs,
            Alt
        }


        /// <summary>
        /// Stored by value in states and modified through ref. IsOn, IsBooted and AutopilotSection
        /// mirror StateManager entries and are reloaded every Update.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { readonly get; internal set; }
            public StateHandle[] InputAmpDrawHandle { readonly get; internal set; }
            public float AmpDraw { readonly get; internal set; }
            public float Voltage { readonly get; internal set; }
            public StateHandle AutopilotSectionState;
            public int AutopilotSection;

        }

        enum Status
        {
            Off,
            Booting,
            On
        }



        /// <summary>
        /// Resolved on the first Update and shared by every instrument of this class; Invalid marks
        /// a handle that is not yet resolved.
        /// </summary>
        static StateHandle autopilotAltitudeTargetState = StateHandle.Invalid;
        static StateHandle autopilotHeadingTargetState = StateHandle.Invalid;
        static StateHandle autopilotHeadingOnState = StateHandle.Invalid;
        static StateHandle autopilotAltitudeOnState = StateHandle.Invalid;
        static StateHandle autopilotOnState = StateHandle.Invalid;
        static StateHandle autopilotSpeedTargetState = StateHandle.Invalid;
        static StateHandle autopilotSpeedOnState = StateHandle.Invalid;
        static StateHandle autopilotSpeedModeState = StateHandle.Invalid;
        static StateHandle autopilotVSOnState = StateHandle.Invalid;
        static StateHandle autopilotVSTargetState = StateHandle.Invalid;

        /// <summary>
        /// One slot per instrument at the handle's int value; handles of 2048 or more are out of
        /// range.
        /// </summary>
        static State[] states = new State[2048];

        /// <summary>
        /// Must be called before Update for the same handle. Each input path contributes a voltage
        /// and an amp_draw handle, which are looked up rather than registered. The instrument's own
        /// on, isbooted and autopilot_section entries are registered with defaults false, false and
        /// 0.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].AutopilotSectionState = StateManager.Register(name + "/autopilot_section", 0);
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }


        /// <summary>
        /// Takes the maximum voltage over all inputs, beginning at 0, and treats anything above 23
        /// as powered. With inputs at 28 and 0 the result is 28 and the instrument turns on. No
        /// inputs, or a maximum of 23, turn it off and clear IsBooted.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            var power = false;
            var voltage = 0f;
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float voltage2);
                voltage = Math.Max(voltage2, voltage);
            }

            state.Voltage = voltage;
            if (state.Voltage > 23)
                power = true;

            if (!power)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {

                // BootTime restarts at 0 only on the off-to-on transition, not on every powered
                // frame.
                if (!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2;
            }
            // Once the instrument is booted, BootTime is held at float.MaxValue.
            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Shared text buffer; each label and value clears it before appending.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder();

        public static void Update(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // A reference into states, so the power check and the section read update the stored
            // slot.
            ref State state = ref states[(int)handle];



            // Reloads the externally writable flags, recomputes power, then publishes only the on
            // flag.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            CheckPowerStatus(ref state);
            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Only the altitude target handle is tested. While it is Invalid, every handle is
            // looked up again, including on the first Update after Destroy.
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
            }

            fontB61216 = rc.GetFont("B612-Regular", 16);
            fontRenleLix12 = rc.GetFont("RenleLix", 12);
            fontLcd = rc.GetFont("alarm clock.ttf", 40);
            fontLcdSmall = rc.GetFont("alarm clock.ttf", 19);

            var bg = new Microsoft.Xna.Framework.Color(20, 14, 18);
            var text = new Microsoft.Xna.Framework.Color(255, 239, 200);
            var white = new Microsoft.Xna.Framework.Color(255, 239, 200);

            var rect = new Rectangle(0, 0, width, height);
            // The background is filled before the power check, so an unpowered instrument still
            // clears to the dark colour.
            rc.DrawRectangle(rect, bg, Microsoft.Xna.Framework.Color.Transparent, 1, 0);

            if (!states[(int)handle].IsOn)
            {
                return;
            }

            // With no section handle, nothing but the background is drawn.
            if (state.AutopilotSectionState == StateHandle.Invalid) return;
            StateManager.GetValue(state.AutopilotSectionState, out state.AutopilotSection);
            // Eight-point font for the top-left labels.
            int fontLabel = rc.GetFont("B612-Regular", 8);

            if (state.AutopilotSection == (int)Section.Speed)
            {

                // The label reads IAS for speed mode 0 and MACH for any other mode.
                if ((autopilotSpeedModeState != StateHandle.Invalid))
                {
                    StateManager.GetValue(autopilotSpeedModeState, out int speedMode);
                    var mode = speedMode;
                    stringBuilder.Clear();
                    if (mode == 0)
                    {
                        stringBuilder.Append("IAS");
                    }
                    else
                    {
                        stringBuilder.Append("MACH");
                    }
                }

                // The label is drawn whatever the state of the mode handle; the value below needs
                // both the target and mode handles.
                rc.DrawString(stringBuilder, 5, 5, fontLabel, white);

                if (autopilotSpeedTargetState != StateHandle.Invalid && autopilotSpeedModeState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotSpeedModeState, out int speedMode);
                    var mode = speedMode;
                    StateManager.GetValue(autopilotSpeedTargetState, out float val);
                    stringBuilder.Clear();
                    // In mode 0 the target, in metres per second, becomes rounded knots: 102.9 m/s
                    // is about 200.02 kt and shows 200. Speeds of 1000 kt or more are shown as 0.
                    // Other modes show the raw target with two fixed-point digits.
                    if (mode == 0)
                    {
                        var iks = FlightSimUtils.ConvertMetersPerSecToKnots(val);
                        var airspeed = (long)(Math.Round(iks));
                        if (airspeed >= 1000)
                        {
                            stringBuilder.AppendDecimal((long)0, 3, false); ;
                        }
                        else
                        {
                            stringBuilder.AppendDecimal((long)airspeed, 3, false); ;
                        }
                        rc.DrawString(stringBuilder, rect.X, rect.Y + 2, rect.Width - 5, rect.Height, fontLcdSmall, text, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    }
                    else
                    {
                        stringBuilder.AppendFixedPoint(val, 2);
                        rc.DrawString(stringBuilder, rect.X, rect.Y + 2, rect.Width - 5, rect.Height, fontLcdSmall, text, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    }

                }
            }
            else if (state.AutopilotSection == (int)Section.Hdg)
            {
                stringBuilder.Clear();
                stringBuilder.Append("HDG");
                rc.DrawString(stringBuilder, 5, 5, fontLabel, white);


                stringBuilder.Clear();
                if (autopilotHeadingTargetState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotHeadingTargetState, out float val);
                    stringBuilder.Clear();
                    // Radians are rounded to whole degrees and 0 becomes 360, so a target of π/2
                    // shows 90 and 0 rad shows 360.
                    var deg = (long)(Math.Round(MathHelper.ToDegrees(val)));
                    if (deg == 0)
                    {
                        deg = 360;
                    }
                    stringBuilder.AppendDecimal(deg, 3, false); ;
                    rc.DrawString(stringBuilder, rect.X, rect.Y + 2, rect.Width - 5, rect.Height, fontLcdSmall, text, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                }
            }
            else if (state.AutopilotSection == (int)Section.Vs)
            {
                stringBuilder.Clear();
                stringBuilder.Append("V/S");
                // The V/S label uses plain white, unlike the warm off-white of the other labels.
                rc.DrawString(stringBuilder, 5, 5, fontLabel, Microsoft.Xna.Framework.Color.White);


                stringBuilder.Clear();
                if (autopilotVSTargetState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotVSTargetState, out float val);
                    // Converted with ConvertMetersToFeet and truncated toward zero by the cast, so
                    // 99.9 shows as 99.
                    val = FlightSimUtils.ConvertMetersToFeet(val);
                    stringBuilder.AppendDecimal((long)(val), 0, false); ;
                    rc.DrawString(stringBuilder, rect.X, rect.Y + 2, rect.Width - 5, rect.Height, fontLcdSmall, text, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                }
            }
            else if (state.AutopilotSection == (int)Section.Alt)
            {
                // The altitude section has no label. The value is rounded feet, and with an
                // Invalid handle the empty builder is still drawn.
                stringBuilder.Clear();
                if (autopilotAltitudeTargetState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotAltitudeTargetState, out float val);
                    stringBuilder.AppendDecimal((long)(Math.Round(FlightSimUtils.ConvertMetersToFeet(val))), 0, false); ;
                }

                rc.DrawString(stringBuilder, rect.X, rect.Y + 2, rect.Width - 5, rect.Height, fontLcdSmall, text, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            }
        }

        /// <summary>
        /// Clears the shared handles so the next Update resolves them again; the handle argument
        /// and the states slot are untouched.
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
        }
    }
}
