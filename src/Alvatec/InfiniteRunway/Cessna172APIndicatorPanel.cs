/*
 * Draws a small indicator panel that shows whether GPS or NAV is the selected navigation source.
 * Create sets up each instrument's slot in the static states array: it registers that instrument's
 * on, isbooted and mode keys and looks up its input handles. Update must run after Create for the
 * same handle. Each frame it reads the on and booted flags, recomputes power from the inputs,
 * writes the flags back, advances the boot timer and then draws. The nav-source handle is shared
 * by every instance; it is looked up lazily and Destroy clears it.
 */
using System;
using System.Diagnostics;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class Cessna172APIndicatorPanel
    {
        public enum Mode
        {
            MSG,
            WPT
        }

        /// <summary>
        /// Per-instrument data held in the states slot chosen by the handle; Update and
        /// CheckPowerStatus change it through ref, so edits land in the array rather than a copy.
        /// </summary>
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

        private enum Status
        {
            Off,
            Booting,
            On,
        }

        /// <summary>
        /// Shared by all instances, so one Destroy makes every instance look the handle up again on
        /// its next Update.
        /// </summary>
        private static StateHandle selectedNavSourceState = StateHandle.Invalid;
        private static int font;
        private static Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// The handle, cast to int, is the index, so any handle of 2048 or more throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static State[] states = new State[2048];
        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// With name "ap" this registers "ap/on", "ap/isbooted" and "ap/mode", and mode starts as
        /// MSG; an input "bus1" resolves "bus1/voltage" and "bus1/amp_draw".
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;

            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].ModeState = StateManager.Register(name + "/mode", (int)Mode.MSG);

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
        /// Power comes from the highest input voltage, so inputs of 12 and 24.5 give 24.5 and the
        /// unit powers on; exactly 23 is not enough. With no inputs the voltage stays 0 and both
        /// flags are cleared.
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
                // The boot timer resets only on the off-to-on change, so steady power does not
                // restart the boot.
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

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // A ref local so every change below is written into the array slot itself.
            ref var state = ref states[(int)handle];

            // The flags are read first so that values another component wrote to "/on" or
            // "/isbooted" are seen before the power check.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);
            StateManager.SetValue(state.IsBootedState, state.IsBooted);

            if (selectedNavSourceState == StateHandle.Invalid)
            {
                selectedNavSourceState = StateManager.GetHandle("aircraft/0/systems/selected_nav_source");
            }

            font = rc.GetFont("DejaVuSansCondensed-Bold", 8);

            var c = new Color(0, 0, 0);

            Rectangle rec = new Rectangle(0, 0, width, height);
            // This shrinks the border by 2 on each side: 100×30 becomes (2,2,96,26).
            rec.Inflate(-2, -2);

            rc.DrawRectangle(rec, c, Color.Transparent, 1, 0);

            bool active = states[(int)handle].IsOn;

            // Elapsed seconds add up while powered, and once the total reaches 7 the booted flag
            // is set and published; at 1/60 s per frame that takes 420 frames.
            if (states[(int)handle].IsOn)
            {
                state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
                if (!(state.BootTime < 7))
                {
                    state.IsBooted = true;
                    StateManager.SetValue(state.IsBootedState, state.IsBooted);
                }
            }

            // Only MSG draws labels; WPT or any other stored value leaves just the border.
            StateManager.GetValue(state.ModeState, out int mode);

            switch (mode)
            {
                case (int)Mode.MSG:
                {
                    var c1 = Color.White;
                    var c2 = Color.LightGreen;
                    var offColour = new Color(24, 24, 24);

                    stringBuilder.Clear();

                    StateManager.GetValue(selectedNavSourceState, out int navSource);

                    NavSource source = (NavSource)navSource;

                    stringBuilder.Clear();
                    stringBuilder.Append("GPS");
                    // The label is always drawn in the dark colour first, and when lit it is drawn
                    // again in green over the same spot, so the unlit text stays visible.
                    rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, offColour, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

                    if (active && source == NavSource.GPS)
                    {
                        rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, c2, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    }

                    stringBuilder.Clear();
                    stringBuilder.Append("NAV");
                    rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, offColour, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

                    // NAV lights white for every source other than GPS, including values outside
                    // the named NavSource members.
                    if (active && source != NavSource.GPS)
                    {
                        stringBuilder.Clear();
                        stringBuilder.Append("NAV");
                        rc.DrawString(stringBuilder, rec.X, rec.Y, rec.Width, rec.Height, font, c1, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Only the shared handle is reset; the per-handle slot keeps its data.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            selectedNavSourceState = StateHandle.Invalid;
        }
    }
}
