/*
 * Passes the highest input voltage on while the switch is not Off, and zero while it is Off. Load
 * written downstream is forwarded up to every input. All values live in a static array slot per
 * handle and are reached through StateManager getters and setters. Each frame BeginUpdate clears
 * the load, consumers then write their amp_draw, and Update recomputes the output voltage.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A switch behaves like a breaker but starts Off, so it outputs zero volts until its state is
    /// set.
    /// </summary>
    public static class ElectricalSwitch
    {
        private struct State
        {
            public string Name;

            public StateHandle[] InputVoltageHandle
            {
                get; internal set;
            }

            public StateHandle[] InputAmpDrawHandle
            {
                get; internal set;
            }

            public int SwitchState;

            public float Voltage;

            public float AmpDraw;
        }

        /// <summary>
        /// Indexed by (int)handle, so a handle must be below 2048, and each slot holds one switch.
        /// </summary>
        private static State[] states = new State[2048];

        public static void Destroy(InstrumentHandle handle)
        {
            // Only the state entry is unregistered; voltage and amp_draw remain.
            StateManager.Unregister(states[(int)handle].Name + "/state");
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            // Any value other than Off written to /state later makes Update pass input voltage
            // through.
            states[(int)handle].SwitchState = (int)SwitchState.Off;
            // The lambdas capture the handle and touch the array slot directly, so an external
            // write to /state takes effect on the next Update.
            StateManager.Register(name + "/state", () => states[(int)handle].SwitchState, (value) => states[(int)handle].SwitchState = value);
            StateManager.Register(name + "/voltage", () => states[(int)handle].Voltage, (value) => states[(int)handle].Voltage = value);
            // The change in load written here is added onto each input's amp_draw, so upstream
            // totals include this switch's consumers.
            StateManager.Register(name + "/amp_draw", () => states[(int)handle].AmpDraw, (value) =>
            {
                ref var state = ref states[(int)handle];
                // If AmpDraw was 3 and 5 is written, delta is 2 and each input's amp_draw rises by
                // 2; writing 3 again lowers them by 2.
                var delta = value - state.AmpDraw;
                state.AmpDraw = value;

                for (var i = 0; i < state.InputAmpDrawHandle.Length; i++)
                {
                    StateManager.GetValue(state.InputAmpDrawHandle[i], out float ampDraw);
                    ampDraw += delta;
                    StateManager.SetValue(state.InputAmpDrawHandle[i], ampDraw);
                }
            });

            // An empty inputs array gives zero-length arrays, so Update always outputs 0 V and
            // load is never forwarded.
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (var i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            // This assigns the field directly rather than through the setter, so nothing is
            // subtracted upstream, and the next write adds its full value as the delta.
            states[(int)handle].AmpDraw = 0;
        }

        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            // While off the output voltage is forced to zero and the load cleared every frame.
            if (state.SwitchState == (int)SwitchState.Off)
            {
                states[(int)handle].Voltage = 0;
                states[(int)handle].AmpDraw = 0;
                return;
            }

            // Starting at zero means an unpowered or negative input reads as 0 V; inputs at 24 and
            // 28 V give 28, not 52.
            var maxVoltage = 0.0f;
            for (var i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float voltage);
                maxVoltage = Math.Max(voltage, maxVoltage);
            }

            states[(int)handle].Voltage = maxVoltage;
        }
    }
}
