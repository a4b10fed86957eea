/*
 * Draws a digital UTC time readout for each instrument handle. Update reads the stored on and
 * booted flags, reapplies the power check from the input voltages and writes the on flag back; an
 * unpowered clock clears and stores the booted flag and draws nothing. When powered, it resolves
 * the shared time handle and the font once, fills a dark background and draws the time centred in
 * the top 37 pixels. Destroy unregisters the on state and resets the shared handle so the next
 * powered Update looks it up again.
 */
using System;
using System.Text;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Boeing757Clock {
        /// <summary>
        /// Shared by all instances; resolved lazily on the first powered Update and reset by
        /// Destroy.
        /// </summary>
        private static StateHandle zuluTimeState = StateHandle.Invalid;

        /// <summary>
        /// Indexed by instrument handle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        private static StringBuilder stringBuilder = new StringBuilder();

        private struct State {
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
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs) {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (var i = 0; i < inputs.Length; i++) {
                var entityName = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(entityName + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(entityName + "/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle) {
            StateManager.Unregister(states[(int)handle].Name + "/on");
            zuluTimeState = StateHandle.Invalid;
        }
        /// <summary>
        /// The highest input voltage above 23 powers the clock; 23 or less turns it off and clears
        /// booted. An off-to-on change resets BootTime, and a booted clock pins it at
        /// float.MaxValue.
        /// </summary>
        private static void CheckPowerStatus(ref State state) {
            var haveMainPower = false;

            float newVoltage = 0;

            for (int i = 0; i < state.InputVoltageHandle.Length; i++) {
                StateManager.GetValue(state.InputVoltageHandle[i], out float voltage);
                newVoltage = Math.Max(voltage, newVoltage);
            }
            state.Voltage = newVoltage;

            if (state.Voltage > 23) {
                haveMainPower = true;
            }
            if (!haveMainPower) {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else {
                if (!state.IsOn) {
                    state.BootTime = 0;
                    state.IsOn = true;
                }
                state.AmpDraw = 2;
            }
            if (state.IsBooted) {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Zero means the font has not been fetched yet; the id is shared by all instances.
        /// </summary>
        static int lcd;
        public static void Update(InstrumentHandle handle, Microsoft.Xna.Framework.GameTime gameTime, RenderingContext rc, int width, int height) {
            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // The early return skips all drawing and stores IsBooted as false, so a later power-up
            // starts unbooted.
            if (!states[(int)handle].IsOn) {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            if(zuluTimeState == StateHandle.Invalid) {
                zuluTimeState = StateManager.GetHandle("simulator/time_utc");
            }

            if (lcd == 0) {
                lcd = rc.GetFont("LCD-BOLD.TTF", 20);
            }

            rc.DrawRectangle(0, 0, width, height, new Microsoft.Xna.Framework.Color(16, 16, 16), Microsoft.Xna.Framework.Color.Transparent, 1, 0, 0, 0, 0);

            var col = new Microsoft.Xna.Framework.Color(221, 234, 255);

            // Stays 0 when the handle is missing. FromFileTimeUtc reads the value as a file time
            // in 100-nanosecond intervals, so 0 shows as midnight, and ToShortTimeString formats
            // the result with the current culture.
            long zuluTime = 0;
            if(zuluTimeState != StateHandle.Invalid) {
                StateManager.GetValue(zuluTimeState, out zuluTime);
            }
            var dateTime = DateTime.FromFileTimeUtc(zuluTime);
            stringBuilder.Clear();
            stringBuilder.Append(dateTime.ToShortTimeString());
            rc.DrawString(stringBuilder, 0, 0, width, 37, lcd, col, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
        }
    }
}
