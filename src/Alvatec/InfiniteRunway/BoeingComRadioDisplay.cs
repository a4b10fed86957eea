/*
 * Shows the first com radio frequency on a small LCD-style panel, with the work split between
 * Update, which tracks power and publishes the on and booted flags, and Render, which draws.
 * Render reads IsOn and Page from the array slot that Update fills, so Update must run before
 * Render for those values to be current. Per-instance data sits in a fixed array indexed by the
 * instrument handle. The frequency handle, the font and the text buffer are static and shared by
 * all instances.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingComRadioDisplay
    {
        /// <summary>
        /// Resolved on the first Update; Destroy resets it, so the next Update looks it up again.
        /// </summary>
        private static StateHandle com1FrequencyState = StateHandle.Invalid;

        private static int lcd;

        private static StringBuilder stringBuilder = new StringBuilder();

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register($"{name}/on", false);
            states[(int)handle].IsBootedState = StateManager.Register($"{name}/isbooted", false);
            states[(int)handle].PageState = StateManager.Register($"{name}/page", 0);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (var i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle($"{input}/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle($"{input}/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            var name = states[(int)handle].Name;
            StateManager.Unregister($"{name}/on");
            StateManager.Unregister($"{name}/page");

            com1FrequencyState = StateHandle.Invalid;
        }


        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public int Page;

            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle PageState;

            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw;
            public float Voltage;
        }

        /// <summary>
        /// Indexed by (int)handle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        /// <summary>
        /// The unit is powered only when the highest input voltage exceeds 23, so with no inputs
        /// the maximum stays 0 and it is off; an off-to-on change resets BootTime to 0.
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
            }
            else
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

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            if (com1FrequencyState == StateHandle.Invalid)
            {
                com1FrequencyState = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_1/frequency");
            }

            // Loading the stored on flag first lets CheckPowerStatus detect an off-to-on change.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            StateManager.GetValue(state.PageState, out state.Page);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // When unpowered, the booted flag is cleared and published; Render sees IsOn false and
            // draws nothing.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }
        }

        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            if (!states[(int)handle].IsOn)
            {
                return;
            }

            // A font id of 0 means not loaded yet, so the font is fetched once and reused.
            if (lcd == 0)
                lcd = rc.GetFont("LCD-BOLD.TTF", 16);

            rc.DrawRectangle(0f, 0f, (float)width, (float)height, new Color(41, 28, 37), Color.Transparent, 1f);
            var accent = new Color(255, 239, 200);

            // Here the frequency is a float in megahertz, not hundredths; it stays 0 unless page
            // is 0 and the handle is valid.
            float freq = 0f;
            if (state.Page == 0)
            {
                if (com1FrequencyState != StateHandle.Invalid)
                    StateManager.GetValue(com1FrequencyState, out freq);
            }
            // An exact 0 falls back to 121.5.
            if (freq == 0f)
                freq = 121.5f;

            stringBuilder.Clear();
            // The value is appended as fixed point with 3 as the digit argument and centered
            // across the whole panel.
            stringBuilder.AppendFixedPoint(freq, 3);
            rc.DrawString(stringBuilder, 0f, 0f, (float)(width), (float)height, lcd, accent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
