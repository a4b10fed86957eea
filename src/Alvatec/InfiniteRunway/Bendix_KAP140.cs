/*
 * Draws an autopilot panel display for each instrument handle, keeping per-handle data in a static
 * array indexed by the handle. Create registers the instrument's on, booted and page states and
 * resolves a voltage handle and an amp-draw handle for each named input. Update runs every frame:
 * it pulls the stored flags, recomputes power from the inputs, writes the on flag back, steps a
 * timed power-up sequence and then draws. Fonts and autopilot state handles sit in static fields
 * shared by all instances and are looked up on the first frame; Destroy clears them so the next
 * Update resolves them again. Text for the five numeric fields lives in shared StringBuilders that
 * are rebuilt every frame.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static unsafe class Bendix_KAP140
    {
        /// <summary>
        /// Per-instance data held by value in the states array. Methods take it by ref so their
        /// writes land in the array slot rather than in a copy. The Enable flags decide whether
        /// each annunciator is drawn bright or dim in Update.
        /// </summary>
        private struct State
        {
            public string                  Name;
            public bool                    IsOn;
            /// <summary>
            /// Seconds since power came up. It selects the power-up phase in Update and is forced
            /// to float.MaxValue once IsBooted is set, which puts the unit straight into normal
            /// operation.
            /// </summary>
            public double                  BootTime;
            public int                     Page;
            public StateHandle             IsOnState;
            public StateHandle             IsBootedState;
            public StateHandle             PageState;
            public StateHandle[]           InputVoltageHandle;
            public StateHandle[]           InputAmpDrawHandle;
            public float                   AmpDraw;
            public float                   Voltage;
            public bool                    IsBooted;
            public bool                    EnableAlert;
            public bool                    EnablePitch;
            public bool                    EnableNAVARM;
            public bool                    EnableALTARM;
            public bool                    EnableHPA;
            public bool                    EnableInHg;
            public bool                    EnableFPM;
            public bool                    EnableFeet;
            public bool                    EnableAP;
        }

        /// <summary>
        /// Capacity of the states array. An InstrumentHandle is cast to int and used as the index,
        /// so every handle value must be below 2048.
        /// </summary>
        const int MAX_HANDLE = 2048;

        private static StateHandle autopilotAltitudeTargetState = StateHandle.Invalid;
        private static StateHandle autopilotHeadingTargetState = StateHandle.Invalid;
        private static StateHandle autopilotHeadingOnState = StateHandle.Invalid;
        private static StateHandle autopilotAltitudeOnState = StateHandle.Invalid;
        private static StateHandle autopilotOnState = StateHandle.Invalid;
        private static StateHandle autopilotSpeedTargetState = StateHandle.Invalid;
        private static StateHandle autopilotSpeedOnState = StateHandle.Invalid;
        private static StateHandle autopilotSpeedModeState = StateHandle.Invalid;
        private static StateHandle altitudeState = StateHandle.Invalid;


        private static State[] states = new State[MAX_HANDLE];
        /// <summary>
        /// One text buffer per numeric field, indexed 0 to 4 in the order Update draws them: top
        /// left, top middle, wide right-aligned top right, bottom left and bottom middle. Because
        /// they are static, every instance shares them and each Update rebuilds them.
        /// </summary>
        private static StringBuilder[] builders = new StringBuilder[] { new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder(), new StringBuilder() };

        /// <summary>
        /// Registers this instance's on, isbooted and page states under the given name. It builds
        /// the two handle arrays in step with inputs, so index i of each array refers to inputs[i].
        /// An empty inputs array leaves CheckPowerStatus with no voltages to read, so the unit
        /// stays off.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].PageState = StateManager.Register(name + "/page", 0);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i< inputs.Length; i++)
            {
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(inputs[i] + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(inputs[i] + "/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            // Rebuilds the state keys from the name stored by Create and unregisters the on and
            // page entries.
            var name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/page");

            // Resetting the shared handles affects every panel of this type. Because lcd is
            // reset too, the lookup block in Update runs again on the next frame.
            lcd = 0;
            autopilotAltitudeTargetState = StateHandle.Invalid;
            autopilotHeadingTargetState = StateHandle.Invalid;
            autopilotHeadingOnState = StateHandle.Invalid;
            autopilotAltitudeOnState = StateHandle.Invalid;
            autopilotOnState = StateHandle.Invalid;
            autopilotSpeedTargetState = StateHandle.Invalid;
            autopilotSpeedOnState = StateHandle.Invalid;
            autopilotSpeedModeState = StateHandle.Invalid;
            altitudeState = StateHandle.Invalid;
        }

        /// <summary>
        /// Powers the unit from the highest voltage among its inputs. Above 23 V the unit is on; at
        /// or below 23 V it is off and not booted. With no inputs the maximum stays at 0, so the
        /// unit stays off. For example, inputs of 24.5 and 12 give 24.5, which turns the unit on.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            var voltageAbove23 = false;
            float maxVoltage = 0;
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float voltage);
                maxVoltage = Math.Max(voltage, maxVoltage);
            }

            state.Voltage = maxVoltage;
            if (state.Voltage > 23)
            {
                voltageAbove23 = true;
            }

            if (!voltageAbove23)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                // The off-to-on edge is detected against the IsOn value that Update read before
                // this call, and the boot clock restarts from 0. A unit that stays on keeps
                // counting.
                if (!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                // A powered unit reports a fixed draw of 2 amps in its state.
                state.AmpDraw = 2f;
            }

            // A booted unit skips the power-up sequence: float.MaxValue keeps BootTime past every
            // phase threshold.
            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        static StringBuilder stringBuilder = new StringBuilder();
        static int lcd;
        static int textFont;
        static int textFont6;
        /// <summary>
        /// Runs once per frame. It refreshes this instance's flags from the state manager and
        /// recomputes power. It then chooses what each field shows from BootTime and, past 30
        /// seconds, from the autopilot states. Finally it draws every field and legend, dim as a
        /// background and bright only when its flag is set and the unit is on.
        /// </summary>
        public static void Update(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, RenderingContext rc, int width, int height)
        {
            rc.DrawRectangle(0, 0, width, height, new Microsoft.Xna.Framework.Color(10, 0, 1), Microsoft.Xna.Framework.Color.Transparent, 1, 0, 0, 0, 0);

            ref var state = ref states[(int)handle];
            // Pull the stored flags first so that CheckPowerStatus compares against the last
            // published IsOn and can spot a fresh power-up.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            StateManager.GetValue(state.PageState, out state.Page);
            CheckPowerStatus(ref state);

            // Publish the recomputed on flag so the next frame, and any other reader of the on
            // state, sees it.
            StateManager.SetValue(state.IsOnState, state.IsOn);

            // A zero lcd means fonts and shared handles are not loaded yet, either on the first
            // frame or after Destroy. Everything in this block is resolved once and reused by all
            // instances.
            if (lcd == 0)
            {
                lcd = rc.GetFont("alarm clock.ttf", 21);
                textFont = rc.GetFont("DejaVuSansCondensed-Bold", 8);
                textFont6 = rc.GetFont("DejaVuSansCondensed-Bold", 7);
                autopilotAltitudeTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/vs/target");
                autopilotAltitudeTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/target");
                autopilotHeadingTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/target");
                autopilotSpeedTargetState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/target");
                autopilotSpeedModeState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/mode");

                autopilotAltitudeOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/alt/on");
                autopilotHeadingOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/hdg/on");
                autopilotSpeedOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/spd/on");
                autopilotOnState = StateManager.GetHandle("aircraft/0/systems/autopilot/on");
                altitudeState = StateManager.GetHandle("aircraft/0/altitude_msl");
            }

            var isOn = state.IsOn;
            var color = new Microsoft.Xna.Framework.Color(255, 149, 31);
            // Dim colour for unlit segments. Each channel is a fifth of the bright one, using
            // integer division, so (255,149,31) becomes (51,29,6).
            var colorLight = new Microsoft.Xna.Framework.Color(color.R / 5, color.G / 5, color.B / 5);

            // Advance the boot clock before choosing a phase. After boot, BootTime plus a frame
            // stays huge, so the normal-operation branch keeps being taken.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
            // Phases by BootTime: up to 10 s every segment is lit, 10 to 20 s shows a PFT counter,
            // 20 to 30 s shows the 29,92 reading with IN HG lit, and past 30 s the display follows
            // the autopilot states. Every phase rebuilds the shared buffers from empty.
            if (state.BootTime > 30)
            {
                // Normal operation starts each frame with blank fields and every annunciator off.
                // The block after this chain then fills in whatever the autopilot states call for.
                for (int i = 0; i < 5; i++)
                {
                    builders[i].Clear();
                }
                state.EnableAlert = false;
                state.EnablePitch = false;
                state.EnableNAVARM = false;
                state.EnableALTARM = false;
                state.EnableHPA = false;
                state.EnableInHg = false;
                state.EnableFPM = false;
                state.EnableFeet = false;
                state.EnableAP = false;
            }
            else if (state.BootTime > 20)
            {
                for (int i = 0; i < 5; i++)
                {
                    builders[i].Clear();
                }

                builders[2].Append(" 29,92");
                state.EnableAlert = false;
                state.EnablePitch = false;
                state.EnableNAVARM = false;
                state.EnableALTARM = false;
                state.EnableHPA = false;
                state.EnableInHg = true;
                state.EnableFPM = false;
                state.EnableFeet = false;
                state.EnableAP = false;
            }
            else if (state.BootTime > 10)
            {
                state.EnableAlert = false;
                state.EnablePitch = false;
                state.EnableNAVARM = false;
                state.EnableALTARM = false;
                state.EnableHPA = false;
                state.EnableInHg = false;
                state.EnableFPM = false;
                state.EnableFeet = false;
                state.EnableAP = false;

                for (int i = 0; i < 5; i++)
                {
                    builders[i].Clear();
                }

                builders[1].Append("PFT");
                // The counter digit steps with time: below 12 s it shows 0, below 15 s it shows 1
                // and below 20 s it shows 2. For example, a BootTime of 13.4 shows 1.
                if (state.BootTime < 12)
                {
                    builders[2].Append(" 0    ");
                }
                else if (state.BootTime < 15)
                {
                    builders[2].Append(" 1    ");
                }
                else if (state.BootTime < 20)
                {
                    builders[2].Append(" 2    ");
                }
            }
            else if (state.BootTime <= 10)
            {
                state.EnableAlert = true;
                state.EnablePitch = true;
                state.EnableNAVARM = true;
                state.EnableALTARM = true;
                state.EnableHPA = true;
                state.EnableInHg = true;
                state.EnableFPM = true;
                state.EnableFeet = true;
                state.EnableAP = true;
                for (int i = 0; i < 5; i++)
                {
                    builders[i].Clear();
                    if (i == 2)
                    {
                        builders[i].Append("88,888");
                    }
                    else
                    {
                        builders[i].Append("888");
                    }
                }
            }

            // Past the boot phases, live data is layered onto the blank fields. Each handle is
            // checked against Invalid so that a missing key leaves its default in place.
            if (state.BootTime > 30)
            {
                bool isAltitudeHoldOn = false;
                if (autopilotAltitudeOnState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotOnState, out isAltitudeHoldOn);
                }

                float autopilotAltitudeTarget = 0;
                if (autopilotAltitudeTargetState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotAltitudeTargetState, out autopilotAltitudeTarget);
                }

                if (autopilotOnState != StateHandle.Invalid)
                {
                    // The AP annunciator lights from the master autopilot on flag.
                    StateManager.GetValue(autopilotOnState, out state.EnableAP);
                }



                // The target altitude goes in the right field in whole feet, rounded and formatted
                // with the current culture's group separator. For example, 5000 shows as 5,000 in
                // English cultures.
                if (isAltitudeHoldOn)
                {
                    var feet = (long)Math.Round(FlightSimUtils.ConvertMetersToFeet(autopilotAltitudeTarget));
                    state.EnableFeet = true;
                    builders[2].AppendFormat("{0:N0}", feet);

                    float altitudeM = 0;
                    if (altitudeState != StateHandle.Invalid)
                    {
                        StateManager.GetValue(altitudeState, out altitudeM);
                        var altitudeft = (long)Math.Round(FlightSimUtils.ConvertMetersToFeet(altitudeM));
                        // Current altitude is compared to the target in whole feet. A difference
                        // of 50 or less lights ALT ARM, and a difference strictly between 200 and
                        // 1000 lights ALERT. For example, a 5,000 ft target at 4,750 ft gives 250,
                        // so ALERT lights and ALT ARM stays dim. At 4,970 ft the difference is 30,
                        // so only ALT ARM lights.
                        var difference = Math.Abs(altitudeft - feet);
                        if (difference > 50)
                        {
                            state.EnableALTARM = false;
                        }
                        else
                        {
                            state.EnableALTARM = true;
                        }

                        if (difference < 1000 && difference > 200)
                        {
                            state.EnableAlert = true;
                        }
                    }
                }

                // Heading hold counts as off when its handle is missing; when it is on, HDG fills
                // the top-left field.
                var isHeadingHoldOn = false;
                if (autopilotHeadingOnState != StateHandle.Invalid)
                {
                    StateManager.GetValue(autopilotHeadingOnState, out isHeadingHoldOn);
                }

                if (isHeadingHoldOn)
                {
                    builders[0].Append("HDG");
                }
            }

            stringBuilder.Clear();

            // The ARM legend at x 66, right of the top-left field, follows NAV ARM. The one at x
            // 162, right of the top-middle field, follows ALT ARM.
            if(state.EnableNAVARM && isOn)
            {
                rc.DrawString("A\nR\nM", 66, 28, 11, 33, textFont6, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            else
            {
                rc.DrawString("A\nR\nM", 66, 28, 11, 33, textFont6, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            if (state.EnableALTARM && isOn)
            {
                rc.DrawString("A\nR\nM", 162, 28, 11, 33, textFont6, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            else
            {
                rc.DrawString("A\nR\nM", 162, 28, 11, 33, textFont6, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            // The two triangles above and below the PT legend form one path filled by a single
            // call. Their colour depends on EnablePitch alone.
            rc.BeginPath();
            rc.AddTriangle(183, 17, 187, 7, 191, 17);
            rc.AddTriangle(183, 48, 191, 48, 187, 58);

            if (state.EnablePitch)
            {
                rc.Fill(color);
            }
            else
            {
                rc.Fill(colorLight);
            }
            rc.ClosePath(false);

            if (state.EnablePitch && isOn)
            {
                rc.DrawString("P\nT", 182, 23, 10, 24, textFont6, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            else
            {
                rc.DrawString("P\nT", 182, 23, 10, 24, textFont6, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            // Each numeric field first draws its full set of dim eights, then draws the bright
            // buffer text in the same box on top, like unlit LCD segments behind lit ones.
            rc.DrawString("888", 5, 4, 58, 26, lcd, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            if (isOn)
            {
                rc.DrawString(builders[0], 5, 4, 58, 26, lcd, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            rc.DrawString("888", 103, 4, 58, 26, lcd, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            if (isOn)
            {
                rc.DrawString(builders[1], 103, 4, 58, 26, lcd, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            // The wide field is right-aligned so values of different lengths, such as 29,92 or
            // 5,000, end at the same edge as the 88,888 background.
            rc.DrawString("88,888", 201, 4, 103, 26, lcd, colorLight, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            if (isOn)
            {
                rc.DrawString(builders[2], 201, 4, 103, 26, lcd, color, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }

            rc.DrawString("888", 5, 34, 58, 26, lcd, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            if (isOn)
            {
                rc.DrawString(builders[3], 5, 36, 58, 26, lcd, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            rc.DrawString("888", 103, 34, 58, 26, lcd, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            if (isOn)
            {
                rc.DrawString(builders[4], 103, 36, 58, 26, lcd, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            // The AP legend is framed by a rectangle outline in the same colour as its text, so
            // both light and dim together.
            if (state.EnableAP && isOn)
            {
                rc.DrawString("AP", 79, 6, 20, 15, textFont, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClip);
                rc.DrawRectangle(79, 6, 20, 15, Microsoft.Xna.Framework.Color.Transparent, color, 1, 2, 2, 2, 2);
            }
            else
            {
                rc.DrawString("AP", 79, 6, 20, 15, textFont, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClip);
                rc.DrawRectangle(79, 6, 20, 15, Microsoft.Xna.Framework.Color.Transparent, colorLight, 1, 2, 2, 2, 2);
            }

            if(state.EnableAlert && isOn)
            {
                rc.DrawString("ALERT", 214, 34, 34, 18, textFont, color, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }
            else
            {
                rc.DrawString("ALERT", 214, 34, 34, 18, textFont, colorLight, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }

            if (state.EnableHPA && isOn)
            {
                rc.DrawString("HPA", 214, 48, 34, 18, textFont, color, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }
            else
            {
                rc.DrawString("HPA", 214, 48, 34, 18, textFont, colorLight, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }

            if (state.EnableFPM && isOn)
            {
                rc.DrawString("FPM", 254, 34, 27, 18, textFont, color, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }
            else
            {
                rc.DrawString("FPM", 254, 34, 27, 18, textFont, colorLight, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }

            // IN and HG are two separate legends that light together from EnableInHg.
            if (state.EnableInHg && isOn)
            {
                rc.DrawString("IN", 254, 48, 27, 18, textFont, color, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
                rc.DrawString("HG", 286, 48, 18, 18, textFont, color, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }
            else
            {
                rc.DrawString("IN", 254, 48, 27, 18, textFont, colorLight, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
                rc.DrawString("HG", 286, 48, 18, 18, textFont, colorLight, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }

            if (state.EnableFeet && isOn)
            {
                rc.DrawString("FT", 286, 34, 18, 18, textFont, color, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }
            else
            {
                rc.DrawString("FT", 286, 34, 18, 18, textFont, colorLight, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            }

        }
    }
}
