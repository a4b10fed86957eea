/*
 * Draws an annunciator panel with four labels: L LOW FUEL R, OIL PRESS, L VAC R and VOLT. Each
 * label is drawn dark and lights in a caution or warning colour when the panel is powered and its
 * reading crosses a limit. Power and boot handling are kept per instrument in the static states
 * array. Create registers the keys, and Update must run after it; each frame Update reads the
 * flags, recomputes power, writes the flags back and then draws. The mode key picks bright or dim
 * colours, or a Test cycle that flashes every label. The sensor handles are shared, looked up on
 * the first Update and cleared by Destroy.
 */
using System;
using System.Diagnostics;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Cessna172AnnunciatorPanel
    {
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
            public double FlashTime { get; internal set; }
            public StateHandle ModeState { get; internal set; }
        }

        public enum Mode
        {
            Bright,
            Dim,
            Test
        }

        private enum Status
        {
            Off,
            Booting,
            On,
        }

        private static StateHandle isDayState = StateHandle.Invalid;
        /// <summary>
        /// Each read below is guarded against Invalid and then keeps its default of 0. That value
        /// is under every limit, so an unresolved fuel, oil or vacuum source shows as lit.
        /// </summary>
        private static StateHandle fuelLevelLeftState = StateHandle.Invalid;
        private static StateHandle fuelLevelRightState = StateHandle.Invalid;
        private static StateHandle oilPressureState = StateHandle.Invalid;
        private static StateHandle vacuumState = StateHandle.Invalid;

        private static int font;
        private static Stopwatch stopwatch = new Stopwatch();
        private static State[] states = new State[2048];
        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Same key pattern as the other instrument panels ("name/on", "name/isbooted",
        /// "name/mode"), with mode starting as Bright.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;

            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].ModeState = StateManager.Register(name + "/mode", (int)Mode.Bright);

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
        /// The highest input voltage decides power, and more than 23 is required. Losing power
        /// clears both flags, and regaining it resets the boot timer. The voltage kept here is also
        /// what the VOLT annunciator tests.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool hasPower = false;

            float voltage = 0;

            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float inputVoltage);
                voltage = Math.Max(inputVoltage, voltage);
            }

            state.Voltage = voltage;

            if (state.Voltage > 23)
            {
                hasPower = true;
            }

            if (!hasPower)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                if (!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2;
            }

            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// The flags are read before the power check and written back after it, so outside changes
        /// and power loss are both reflected each frame.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);
            StateManager.SetValue(state.IsBootedState, state.IsBooted);

            // Only the left-fuel handle is the sentinel, so if its lookup gives Invalid all four
            // lookups run again on the next frame.
            if (fuelLevelLeftState == StateHandle.Invalid)
            {
                fuelLevelLeftState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/0/fuel_level");
                fuelLevelRightState = StateManager.GetHandle("aircraft/0/systems/fuel/tank/1/fuel_level");
                oilPressureState = StateManager.GetHandle("aircraft/0/systems/engines/0/oil_pressure");
                vacuumState = StateManager.GetHandle("aircraft/0/systems/engines/0/vacuum");
            }

            // A value of 0 means the font is not loaded yet, so the size-6 font is fetched only
            // once; Destroy does not reset it.
            if (font == 0)
            {
                font = rc.GetFont("DejaVuSansCondensed-Bold", 6);
            }

            bool isDay = true;

            if (isDayState != StateHandle.Invalid)
            {
                StateManager.GetValue(isDayState, out isDay);
            }

            var c = new Color(0, 0, 0);

            Rectangle rec = new Rectangle(0, 0, width, height);
            // This shrinks the border by 5 on each side: 100×40 becomes (5,5,90,30).
            rec.Inflate(-5, -5);

            rc.DrawRectangle(rec, c, Color.Transparent, 1, 0);

            bool active = states[(int)handle].IsOn;

            if (states[(int)handle].IsOn)
            {
                state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
                if (!(state.BootTime < 7))
                {
                    state.IsBooted = true;
                    StateManager.SetValue(state.IsBootedState, state.IsBooted);
                }
            }

            StateManager.GetValue(state.ModeState, out int mode);

            // This adds up in every mode, so entering Test after a long time triggers the reset at
            // once.
            state.FlashTime += gameTime.ElapsedGameTime.TotalSeconds;

            bool warning = false;
            bool caution = false;

            // In Test the timer wraps past 0.75 s. From 0 to 0.35 s caution holds, and every lit
            // branch needs !caution, so all labels stay dark. Above 0.35 s warning lights all
            // four. At 0.2 s everything is dark; at 0.5 s everything is lit.
            if (mode == (int)Mode.Test)
            {
                if (state.FlashTime > 0.75)
                {
                    state.FlashTime = 0;
                }

                if (state.FlashTime > 0.35)
                {
                    warning = true;
                    caution = false;
                }
                else
                {
                    caution = true;
                    warning = false;
                }
            }

            // Dim uses fixed darker RGB values; Bright and Test use Orange and Red.
            var cautionColour = mode == (int)Mode.Dim ? new Color(153, 106, 21) : Color.Orange;
            var warningColour = mode == (int)Mode.Dim ? new Color(161, 53, 21) : Color.Red;
            var offColour = new Color(24, 24, 24);

            stringBuilder.Clear();

            float fuelLeft = 0;
            if (fuelLevelLeftState != StateHandle.Invalid)
            {
                StateManager.GetValue(fuelLevelLeftState, out fuelLeft);
            }

            float fuelRight = 0;
            if (fuelLevelRightState != StateHandle.Invalid)
            {
                StateManager.GetValue(fuelLevelRightState, out fuelRight);
            }

            // The full label is drawn dark first and any lit parts are drawn over it. If both
            // tanks are above the limit and there is no warning, the builder is empty and nothing
            // lit is drawn.
            stringBuilder.AppendFormat("L LOW FUEL R ");
            rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, offColour, TextFormatFlags.Top | TextFormatFlags.Center);

            if (active && !caution)
            {
                stringBuilder.Clear();

                if ((fuelLeft < 0.1 || fuelRight < 0.1) || warning)
                {
                    // With left at 0.05 and right at 0.5 this gives "L LOW FUEL  ". The space in
                    // R's place keeps the centred text aligned with the dark label.
                    stringBuilder.AppendFormat("{0} LOW FUEL {1}", ((fuelLeft < 0.1 || warning) ? "L" : " "), ((fuelRight < 0.1 || warning) ? "R" : " "));
                }

                rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, cautionColour, TextFormatFlags.Top | TextFormatFlags.Center);
            }

            float oilPressure = 0;
            if (oilPressureState != StateHandle.Invalid)
            {
                StateManager.GetValue(oilPressureState, out oilPressure);
            }

            stringBuilder.Clear();

            // Oil pressure below 50 lights the label in the warning colour.
            if (active && (oilPressure < 50 || warning) && !caution)
            {
                stringBuilder.AppendFormat("OIL PRESS ");
                rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, warningColour, TextFormatFlags.Top | TextFormatFlags.Right);
            }
            else
            {
                stringBuilder.AppendFormat("OIL PRESS ");
                rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, offColour, TextFormatFlags.Top | TextFormatFlags.Right);
            }

            stringBuilder.Clear();

            float vacuum = 0;
            if (vacuumState != StateHandle.Invalid)
            {
                StateManager.GetValue(vacuumState, out vacuum);
            }

            // Vacuum below 4.5 lights the label in the caution colour. The text box is moved 12
            // pixels right with its width unchanged, so its right edge extends past the border.
            if (active && (vacuum < 4.5f || warning) && !caution)
            {
                stringBuilder.AppendFormat("L VAC R ");
                rc.DrawString(stringBuilder, rec.X + 12, rec.Y, rec.Width, rec.Height, font, cautionColour, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            }
            else
            {
                stringBuilder.AppendFormat("L VAC R ");
                rc.DrawString(stringBuilder, rec.X + 12, rec.Y, rec.Width, rec.Height, font, offColour, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            }

            stringBuilder.Clear();

            // This uses the voltage worked out by CheckPowerStatus, so from just over 23 to under
            // 28 the panel is powered and VOLT lights; at 24 V, for example, it shows red.
            if (active && (state.Voltage < 28 || warning) && !caution)
            {
                stringBuilder.AppendFormat("VOLT");
                rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, warningColour, TextFormatFlags.Bottom | TextFormatFlags.Right);
            }
            else
            {
                stringBuilder.AppendFormat("VOLT");
                rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, offColour, TextFormatFlags.Bottom | TextFormatFlags.Right);
            }
        }

        /// <summary>
        /// Only the shared sensor handles are reset; the per-handle slots and the cached font
        /// remain.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            isDayState = StateHandle.Invalid;
            fuelLevelLeftState = StateHandle.Invalid;
            fuelLevelRightState = StateHandle.Invalid;
            oilPressureState = StateHandle.Invalid;
            vacuumState = StateHandle.Invalid;
        }
    }
}
