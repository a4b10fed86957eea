/*
 * Draws a fixed transponder face for each registered instrument handle: a label line and a code
 * line in an LCD font over a dark background. Create registers the instrument's on and isbooted
 * flags and resolves the voltage and amp-draw handles of every named power input. Each frame,
 * Update pulls the flags from StateManager, lets CheckPowerStatus derive power from the highest
 * input voltage, writes the on flag back, and draws only while powered. Per-instrument data lives
 * in a static array indexed by the handle, so Create must run for a handle before Update uses it.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing737TransponderDisplay
    {
        /// <summary>
        /// Per-instrument record. Update works on it by reference, so changes made by
        /// CheckPowerStatus persist in the array slot.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public int Page;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { get; set; }
            public StateHandle[] InputAmpDrawHandle { get; set; }

            public float AmpDraw;
            public float Voltage;
            public bool IsBooted;
        }

        /// <summary>
        /// One builder shared by every instance and cleared before each string, so no new string is
        /// built per frame.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Font ids are shared by all instances. While lcd is still 0, neither font has been
        /// requested from the rendering context.
        /// </summary>
        private static int font6;
        private static int lcd;
        /// <summary>
        /// One slot per instrument handle, so a handle cast to int must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);

            // Both arrays match inputs in length and order, so index i in each refers to the same
            // input. An empty inputs array leaves the maximum voltage at 0, so the instrument
            // never powers on.
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (int inputIndex = 0; inputIndex < inputs.Length; inputIndex++)
            {
                var input = inputs[inputIndex];

                states[(int)handle].InputVoltageHandle[inputIndex] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[inputIndex] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            string name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/page");
        }
        /// <summary>
        /// Powers the instrument when the highest input voltage exceeds 23. For inputs at 12 and 28
        /// volts the maximum is 28, so it turns on. Going from off to on resets BootTime to 0,
        /// while staying on keeps it. At exactly 23 or below, both IsOn and IsBooted drop to false.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool isbooted = false;

            float maxVoltage = 0;
            for (int voltageIndex = 0; voltageIndex < state.InputVoltageHandle.Length; ++voltageIndex)
            {
                StateManager.GetValue(state.InputVoltageHandle[voltageIndex], out float voltage);
                maxVoltage = Math.Max(voltage, maxVoltage);
            }

            state.Voltage = maxVoltage;

            if (state.Voltage > 23f)
            {
                isbooted = true;
            }

            if (!isbooted)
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

            // A true isbooted flag pushes BootTime past any startup threshold.
            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            // This must follow the two reads above, because it updates the values they just
            // loaded.
            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // While unpowered, the isbooted flag is forced false in StateManager and nothing is
            // drawn.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;

                StateManager.SetValue(state.IsBootedState, state.IsBooted);

                return;
            }

            // Loading is keyed only on lcd, and font6 is fetched alongside it.
            if (lcd == 0)
            {
                font6 = rc.GetFont("B612-Regular", 6);

                lcd = rc.GetFont("LCD-BOLD.TTF", 16);
            }

            rc.DrawRectangle(0, 0, width, height, new Microsoft.Xna.Framework.Color(41, 28, 37), Microsoft.Xna.Framework.Color.Transparent, 1, 0, 0, 0, 0);

            var color = new Microsoft.Xna.Framework.Color(255, 239, 200);
            stringBuilder.Clear();
            stringBuilder.Append("ATC 1");

            rc.DrawString(stringBuilder, 4, 3, width, height, font6, color, TextFormatFlags.NoPadding | TextFormatFlags.Top);

            stringBuilder.Clear();
            stringBuilder.Append(" 1200");

            // Drawn with Bottom alignment in a box 3 pixels shorter than the panel, so the code
            // sits above the lower edge while the label sits at the top.
            rc.DrawString(stringBuilder, 3, 0, width, height - 3, lcd, color, TextFormatFlags.NoPadding | TextFormatFlags.Bottom);
        }
    }
}
