/*
 * Draws a two-digit cabin temperature readout for each instrument handle, using the same
 * voltage-based power rule as the other panel instruments. Create registers the on and isbooted
 * flags and resolves the voltage handles of each power input. Update clears the panel to black,
 * reads the flags, lets CheckPowerStatus decide power from the highest input voltage, and writes
 * the on flag back. Once powered, BootTime accumulates elapsed game seconds and steps through a
 * startup sequence: an all-segment test, then dashes, then a fixed temperature chosen by whether
 * the handle number is even or odd.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing757ACTemperatureDisplay
    {
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle[] InputVoltageHandle { get; set; }
            public StateHandle[] InputAmpDrawHandle { get; set; }

            public float AmpDraw { get; set; }
            public float Voltage { get; set; }
        }

        static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Font id shared across instances; 0 means it has not been requested yet.
        /// </summary>
        private static int font6;
        /// <summary>
        /// One slot per instrument handle, so a handle cast to int must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);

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
            StateManager.Unregister(states[(int)handle].Name + "/on");
        }

        /// <summary>
        /// The instrument turns on when the highest input voltage is above 23; with inputs at 20
        /// and 24 the maximum is 24, so it powers. BootTime restarts at 0 only on the transition
        /// from off to on.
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

            // A true isbooted flag moves BootTime beyond every threshold in the startup sequence.
            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // The black fill happens before the power check, so an unpowered display still shows a
            // blank panel.
            rc.DrawRectangle(0, 0, width, height, new Microsoft.Xna.Framework.Color(0, 0, 0), Microsoft.Xna.Framework.Color.Transparent, 1, 0, 0, 0, 0);

            if (font6 == 0)
            {
                font6 = rc.GetFont("alarm clock.ttf", 16);
            }

            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Unpowered: the isbooted flag is written back as false and no digits are drawn.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;

                StateManager.SetValue(state.IsBootedState, state.IsBooted);

                return;
            }

            // BootTime counts only while powered, because losing power resets it to 0 above.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

            var color = new Microsoft.Xna.Framework.Color(177, 219, 255);

            // Timeline: below 7 seconds shows 88, from 7 up to 10 shows dashes, from 10 up to 12
            // draws no text, and from 12 on shows the value. At 8.5 seconds, for example, the
            // dashes are drawn.
            if (state.BootTime < 7.0)
            {
                rc.DrawString("88", 0, 0, width, height, font6, color, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }
            else if (state.BootTime < 10.0)
            {
                rc.DrawString("--", 0, 0, width, height, font6, color, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }
            else if (state.BootTime >= 12.0)
            {
                // Even handles show 20 and odd handles show 22; handle 4 gives 20 and handle 5
                // gives 22.
                if ((int)handle % 2 == 0)
                {
                    rc.DrawString("20", 0, 0, width, height, font6, color, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                }
                else
                {
                    rc.DrawString("22", 0, 0, width, height, font6, color, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                }
            }
        }
    }
}
