/*
 * Draws a transponder display for each instrument handle, keeping per-handle power data in a
 * static array indexed by the handle. Create registers the on and isbooted states and resolves a
 * voltage handle and an amp-draw handle for each input. Each frame, Update reads those flags,
 * recomputes power from the highest input voltage, writes the on flag back and draws. The
 * pressure-altitude and on-ground handles and the fonts are static and shared by all instances,
 * resolved on the first Update that finds them unset. On the ground the display shows standby;
 * airborne it shows a flight level with an irregularly flashing reply indicator.
 */
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Alvatec.InfiniteRunway
{
    public static unsafe class Bendix_KT76C
    {
        struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public int Page;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            public StateHandle[] InputVoltageHandle;
            public StateHandle[] InputAmpDrawHandle;
            public float AmpDraw;
            public float Voltage;
            public bool IsBooted;
        }

        /// <summary>
        /// Capacity of the states array. Handles are cast to int and used as the index, so each
        /// must be below 2048.
        /// </summary>
        const int MAX_HANDLE = 2048;

        /// <summary>
        /// Shared by every instance and resolved lazily in Update.
        /// </summary>
        private static StateHandle pressureAltitudeState = StateHandle.Invalid;
        private static StateHandle isOnGroundState = StateHandle.Invalid;

        static StringBuilder stringBuilder = new StringBuilder();
        static State[] states = new State[MAX_HANDLE];

        static int lcd;
        static int textFont;
        static int textFont6;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(inputs[i] + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(inputs[i] + "/amp_draw");
            }

            // Resetting these shared handles makes the next Update look them up afresh, for every
            // instance.
            pressureAltitudeState = StateHandle.Invalid;
            isOnGroundState = StateHandle.Invalid;
        }

        public static void Destroy(InstrumentHandle handle)
        {
            var name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/page");

        }

        /// <summary>
        /// Takes the highest input voltage. Above 23 V the unit turns on, and BootTime restarts at
        /// 0 if it was off; at or below 23 V it is off and not booted. With no inputs the maximum
        /// stays at 0, so the unit stays off.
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
                if (!state.IsOn)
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
        /// Game time in seconds at which the reply indicator next toggles, and whether it is
        /// currently shown. Both are static, so all instances flash in step.
        /// </summary>
        static double nextTransponderSwitch = 0;
        static bool showTransponderEcho = false;

        public static void Update(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // Each handle is looked up only while it is still Invalid, so the lookup is skipped
            // once it succeeds.
            if (pressureAltitudeState == StateHandle.Invalid)
            {
                pressureAltitudeState = StateManager.GetHandle("aircraft/0/pressure_altitude");
            }

            if (isOnGroundState == StateHandle.Invalid)
            {
                isOnGroundState = StateManager.GetHandle("aircraft/0/is_on_ground");
            }

            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);
            var isOn = state.IsOn;

            if (lcd == 0)
            {
                lcd = rc.GetFont("alarm clock.ttf", 21);
                textFont = rc.GetFont("DejaVuSansCondensed-Bold", 8);
                textFont6 = rc.GetFont("DejaVuSansCondensed-Bold", 7);
            }

            var color = new Microsoft.Xna.Framework.Color(255, 149, 31);
            var colorLight = new Microsoft.Xna.Framework.Color(color.R / 5, color.G / 5, color.B / 5);

            float altitude = 0;
            if (pressureAltitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(pressureAltitudeState, out altitude);
            }

            bool isOnGround = false;
            if (isOnGroundState != StateHandle.Invalid)
            {
                StateManager.GetValue(isOnGroundState, out isOnGround);
            }

            // Every legend and digit group is drawn dim first. The branches below overdraw the
            // active ones in the bright colour.
            rc.DrawString("ALT", 121, 16, 30, 15, textFont, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("GND", 121, 33, 30, 15, textFont, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("ON", 154, 16, 30, 15, textFont, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("SBY", 154, 33, 30, 15, textFont, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("FL", 22, 37, 16, 12, textFont, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

            rc.DrawString("-888", 25, 18, 79, 25, lcd, colorLight, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);

            rc.DrawString("R", 195, 17, 15, 16, textFont, colorLight, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            rc.DrawString("8888", 213, 17, 85, 26, lcd, colorLight, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);


            // On the ground only SBY lights. When airborne and powered, ALT, FL and the flight
            // level light.
            if (isOnGround && isOn)
            {
                rc.DrawString("SBY", 154, 33, 30, 15, textFont, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            else if (isOn)
            {
                rc.DrawString("ALT", 121, 16, 30, 15, textFont, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                stringBuilder.Clear();
                // The flight level is altitude in hundreds, rounded with Math.Round's default
                // round-half-to-even. For example, 12,345 gives 123, 12,350 gives 124 because
                // 123.5 rounds to even, and -260 gives -3.
                var flightLevel = (int)Math.Round(altitude / 100f);
                // The sign is written as its own character, so only the magnitude is passed on as
                // digits. A minus sign or a space keeps the digits in the same column.
                if (flightLevel < 0)
                {
                    stringBuilder.Append("-");
                }
                else
                {
                    stringBuilder.Append(" ");
                }
                stringBuilder.AppendDecimal((long)Math.Abs(flightLevel), 3, false);
                rc.DrawString(stringBuilder, 25, 18, 79, 25, lcd, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);

                // When the switch time passes, a fresh random wait of 0 to 2.5 seconds is drawn
                // and the R indicator toggles, giving an irregular flash. A new Random seeded from
                // the tick count is built at each toggle.
                if (gameTime.TotalGameTime.TotalSeconds > nextTransponderSwitch)
                {
                    var random = new Random(Environment.TickCount);
                    nextTransponderSwitch = gameTime.TotalGameTime.TotalSeconds + (random.NextDouble() * 2.5);
                    showTransponderEcho = !showTransponderEcho;
                }
                rc.DrawString("FL", 22, 37, 16, 12, textFont, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

                if (showTransponderEcho)
                {
                    rc.DrawString("R", 195, 17, 15, 16, textFont, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }

            // The code is fixed at 1200 whenever the unit is powered, whether on the ground or
            // not.
            if (isOn)
            {
                rc.DrawString("1200", 213, 17, 85, 26, lcd, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
