/*
 * Runs a panel display as a static instrument, keeping each instance's state in a fixed array
 * indexed by instrument handle. Create registers the on and booted states and looks up the voltage
 * and amp-draw inputs, and Destroy unregisters the two states it registered. Each Update reads the
 * shared on and booted values, recomputes power from the highest input voltage, writes the results
 * back and advances the boot time. Render paints a dark background, and after five seconds of boot
 * time it also draws the COM1 name and the divider lines. Create must run for a handle before
 * Update or Render use it.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class A320DCDU
    {
        private static int font;
        /// <summary>
        /// One builder serves every instance and every Render call, and it is cleared before each
        /// use.
        /// </summary>
        private static StringBuilder stringBuilder = new();

        /// <summary>
        /// These fonts load lazily on the first powered Update, and zero means not yet loaded.
        /// </summary>
        private static int font9;
        private static int font14;

        /// <summary>
        /// All instances share this one handle, and each Create overwrites it with the same lookup.
        /// </summary>
        private static StateHandle com1NameState = StateHandle.Invalid;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                // These input states are looked up here rather than registered, so Destroy leaves
                // them alone.
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }

            com1NameState = StateManager.GetHandle("aircraft/0/systems/comm_radios/com_1/name");
        }

        public static void Destroy(InstrumentHandle handle)
        {
            var name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");
        }

        static void CheckPowerStatus(ref State state)
        {
            bool hasPower = false;
            float voltage = 0f;
            // The highest input wins, so one live input is enough to power the unit, and with no
            // inputs the voltage stays 0.
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float val);
                voltage = System.Math.Max(val, voltage);
            }
            state.Voltage = voltage;
            // The test is strict: exactly 23 V is unpowered, while inputs of 22.5 and 28 give 28,
            // which is powered.
            if (state.Voltage > 23f)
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
                // Boot time resets only on the change from off to on, so a boot in progress keeps
                // counting.
                if (!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2f;
            }

            // A booted unit pins its boot time at MaxValue, so it passes Render's five-second
            // check at once.
            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];
            // The stored values are read first, so changes written by others are seen before power
            // is rechecked.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            CheckPowerStatus(ref state);
            StateManager.SetValue(state.IsOnState, state.IsOn);
            // Losing power also clears booted and publishes that value, while IsOn was already
            // written above.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);

                return;
            }

            if (font9 == 0)
            {
                font9 = rc.GetFont("B612-Regular", 9);
                font14 = rc.GetFont("B612-Regular", 14);
            }

            // Time builds only while powered, so after five seconds of powered updates Render
            // draws its content.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];
            if (!states[(int)handle].IsOn)
            {
                return;
            }

            rc.FillRectangle(0, 0, width, height, new Color(8, 8, 8));

            if (state.BootTime < 5) return;
            if (font == 0)
            {
                font = rc.GetFont("B612-Regular", 12);
            }

            string atc = string.Empty;
            // The handle is Invalid when the name state was not found at Create, so atc stays
            // empty and no text is drawn.
            if (com1NameState != StateHandle.Invalid)
            {
                StateManager.GetValue(com1NameState, out atc);
            }

            if (!string.IsNullOrEmpty(atc))
            {
                stringBuilder.Clear();
                stringBuilder.AppendFormat("ACTIVE ATC: ");
                stringBuilder.Append(atc.ToUpper());
                rc.DrawString(stringBuilder, 16, 32, 292, 100, font, InstrumentUtils.GarminGreen, TextFormatFlags.Middle | TextFormatFlags.EndEllipsis);
            }
            
            // A full-width rule sits at y 157 with 10-pixel margins, and two vertical lines at x
            // 84 and 234 run from 162 down to the bottom.
            rc.BeginPath();
            rc.MoveTo(10, 157);
            rc.LineTo(width - 10, 157);
            rc.MoveTo(84, 162);
            rc.LineTo(84, height);
            rc.MoveTo(234, 162);
            rc.LineTo(234, height);
            rc.Stroke(Color.White, 2);

        }

        struct State
        {
            public string Name;
            public bool IsOn;
            public bool IsBooted;
            public double BootTime;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
        }

        /// <summary>
        /// A handle must be below 2048 to index this array.
        /// </summary>
        static State[] states = new State[2048];
    }
}
