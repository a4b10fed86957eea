/*
 * Draws a small electrical readout for each instrument handle from engine N1 and APU state. Update
 * reads the stored power flags, reapplies the input-voltage check and writes the on flag back. It
 * resolves the shared engine and APU handles once, and while unpowered it clears and stores the
 * booted flag and returns early. When powered, it derives a load figure and an APU current from
 * the readings and draws them, with three fixed zero readings, on an LCD-coloured background.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public static class Boeing737ElectricalPanel {
        static StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Indexed by instrument handle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        private enum Status {
            Off = 0,
            Booting = 1,
            On = 2,
        }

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

        /// <summary>
        /// The highest input voltage above 23 powers the panel; 23 or less turns it off and clears
        /// booted. BootTime resets only on an off-to-on change and is pinned at float.MaxValue once
        /// booted.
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

        static int font12;
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height) {
            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // The font is requested on every Update rather than cached behind a zero check.
            font12 = rc.GetFont("Consolas", 12);

            // Handle lookup comes before the unpowered return, so it also runs on unpowered
            // frames.
            if(engine1N1State == StateHandle.Invalid) {
                engine1N1State = StateManager.GetHandle("aircraft/0/systems/engines/0/n1");
                engine2N1State = StateManager.GetHandle("aircraft/0/systems/engines/1/n1");
                apuState = StateManager.GetHandle("aircraft/0/systems/apu/apu/state");
            }

            if (!states[(int)handle].IsOn) {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            // The engine and APU readings default to 0 and Off. All three are read only when the
            // engine-1 handle resolved.
            var n11 = 0f;
            var n12 = 0f;
            GenericAPU.APUState apu = GenericAPU.APUState.Off;
            if (engine1N1State != StateHandle.Invalid) {
                StateManager.GetValue(engine1N1State, out n11);
                StateManager.GetValue(engine2N1State, out n12);
                StateManager.GetValue(apuState, out int apuI);
                // The stored APU state is an int and is cast to the APUState enum.
                apu = (GenericAPU.APUState)apuI;
            }

            // The load figure starts at 23, adds 8 with the APU on, and adds 19 for each engine
            // above 0.1 N1. For example, with the APU on and both engines running it is 23+8+19+19
            // = 69.0, with an APU current of 398.
            var fuelPumps = 23.0;
            var apuAmps = 0;
            if (apu == GenericAPU.APUState.On) {
                fuelPumps += 8;
                apuAmps = 398;
            }

            if (n11 > 0.1f) {
                fuelPumps += 19;
            }
            if (n12 > 0.1f) {
                fuelPumps += 19;
            }

            rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor);

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(fuelPumps, 1);
            rc.DrawString(stringBuilder, new Rectangle(20, 20, 30, 20), font12, Color.Green, VerticalAlignment.Middle, HorizontalAlignment.Center);

            stringBuilder.Clear();
            // The APU current is formatted with 2 as the digit argument; the three readings below
            // are constant zeros.
            stringBuilder.AppendFixedPoint((long)apuAmps, 2);
            rc.DrawString(stringBuilder, new Rectangle(150, 20, 20, 20), font12, Color.Green, VerticalAlignment.Middle, HorizontalAlignment.Center);

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(0L, 2);
            rc.DrawString(stringBuilder, new Rectangle(20, 65, 30, 20), font12, Color.Green, VerticalAlignment.Middle, HorizontalAlignment.Center);
            rc.DrawString(stringBuilder, new Rectangle(150, 65, 20, 20), font12, Color.Green, VerticalAlignment.Middle, HorizontalAlignment.Center);

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(0.0, 1);
            rc.DrawString(stringBuilder, new Rectangle(92, 65, 20, 20), font12, Color.Green, VerticalAlignment.Middle, HorizontalAlignment.Center);
        }
        /// <summary>
        /// Shared across instances. Invalid in engine1N1State triggers the lookup in Update, and
        /// Destroy resets all three so the next Update resolves them again.
        /// </summary>
        static StateHandle engine1N1State = StateHandle.Invalid;
        static StateHandle engine2N1State = StateHandle.Invalid;
        static StateHandle apuState = StateHandle.Invalid;
        public static void Destroy(InstrumentHandle handle) {
            engine1N1State = StateHandle.Invalid;
            engine2N1State = StateHandle.Invalid;
            apuState = StateHandle.Invalid;
        }
    }
}
