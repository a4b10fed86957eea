/*
 * Draws a small radio readout showing one navigation frequency and a fixed VOR label for each
 * instrument instance. Create registers per-instance states under the instance name and resolves
 * the voltage and amp-draw handles of the listed power inputs. Update then reads the stored flags
 * back, decides power from input voltage, writes the on flag back and, when powered, draws the
 * panel. Per-instance data lives in a fixed array indexed by the instrument handle. The two
 * frequency handles, the font and the text buffer are static and shared by every instance.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing737NavRadioDisplay
    {
        /// <summary>
        /// Shared by all instances and resolved on the first Update; StateHandle.Invalid marks a
        /// handle that has not been looked up yet.
        /// </summary>
        private static StateHandle nav1FrequencyState = StateHandle.Invalid;
        private static StateHandle nav2FrequencyState = StateHandle.Invalid;

        /// <summary>
        /// Font id returned by rc.GetFont; 0 means not loaded, so the font is fetched once and then
        /// reused.
        /// </summary>
        private static int lcd;
        
        /// <summary>
        /// One reusable text buffer, cleared before each string is built.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder();

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register($"{name}/on", false);
            states[(int)handle].IsBootedState = StateManager.Register($"{name}/isbooted", false);
            states[(int)handle].PageState = StateManager.Register($"{name}/page", 0);
            // Chooses the frequency Update shows: 1 reads the first nav source, 2 the second, and
            // any other value leaves the default.
            states[(int)handle].NavIndexState = StateManager.Register($"{name}/nav", 1);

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

            // Resetting this shared handle makes the next Update of any instance look up both
            // frequency handles again.
            nav1FrequencyState = StateHandle.Invalid;
        }

        /// <summary>
        /// Per-instance data kept as a struct in an array, so methods take it by ref to change the
        /// stored copy.
        /// </summary>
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
            public StateHandle NavIndexState;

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
        /// Takes the highest voltage over all inputs and counts the unit as powered only above 23;
        /// inputs reading 12 and 24 give 24, so it is on, while exactly 23, or no inputs at all
        /// (the maximum stays 0), leave it off.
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
                // IsOn still holds the previous stored value here, so BootTime restarts at 0 only
                // on an off-to-on change.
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
            // The stored flags must load before CheckPowerStatus so it can compare against the
            // previous on state.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            StateManager.GetValue(state.PageState, out state.Page);
            StateManager.GetValue(state.NavIndexState, out int navIndex);

            // Only nav1 gates the lookup, so if it resolves to Invalid both handles are looked up
            // again on the next call.
            if (nav1FrequencyState == StateHandle.Invalid)
            {
                nav1FrequencyState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/1/frequency");
                nav2FrequencyState = StateManager.GetHandle("aircraft/0/systems/nav_sources/nav/2/frequency");
            }

            CheckPowerStatus(ref state);

            // The on flag is published before the early return, so it stays current even while the
            // screen is dark.
            StateManager.SetValue(state.IsOnState, state.IsOn);

            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            if (lcd == 0)
                lcd = rc.GetFont("LCD-BOLD.TTF", 16);

            rc.DrawRectangle(0f, 0f, (float)width, (float)height, new Color(41, 28, 37), Color.Transparent, 1f);
            var accent = new Color(255, 239, 200);

            // The frequency is an integer in hundredths of a megahertz; 12150 is kept when page is
            // not 0, when navIndex is neither 1 nor 2, or when the chosen handle is Invalid.
            var freq = 12150;
            if (state.Page == 0)
            {
                if (navIndex == 1)
                {
                    if (nav1FrequencyState != StateHandle.Invalid)
                        StateManager.GetValue(nav1FrequencyState, out freq);
                } else if (navIndex == 2)
                {
                    if (nav2FrequencyState != StateHandle.Invalid)
                        StateManager.GetValue(nav2FrequencyState, out freq);
                }
            }
            // A stored 0 also falls back to 12150.
            if (freq == 0)
                freq = 12150;

            stringBuilder.Clear();
            // Dividing by 100 turns 11170 into 111.7, which is appended as fixed point with 3 as
            // the digit argument.
            stringBuilder.AppendFixedPoint(freq / 100f, 3);
            // The frequency is right-aligned 5 pixels in from the right edge, and the label below
            // is left-aligned from x = 5.
            rc.DrawString(stringBuilder, 0f, 0f, (float)(width - 5), (float)height, lcd, accent, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            stringBuilder.Clear();
            stringBuilder.Append("VOR");
            rc.DrawString(stringBuilder, 5f, 0f, (float)width, (float)height, lcd, accent, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }
}
