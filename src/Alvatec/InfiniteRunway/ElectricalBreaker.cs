/*
 * Models a circuit breaker that passes on the highest voltage among its inputs while closed and
 * reports zero while open. Its voltage, amp_draw and breaker state are exposed through getter and
 * setter lambdas over a per-handle struct slot. Each frame, BeginUpdate zeroes the load, then
 * consumers write amp_draw and every write pushes the change onto the inputs, and Update
 * republishes the voltage.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class ElectricalBreaker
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

            public int BreakerState;

            public float Voltage;

            public float AmpDraw;
        }

        /// <summary>
        /// Indexed by the cast InstrumentHandle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister(states[(int)handle].Name + "/state");
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].BreakerState = (int)BreakerState.On;
            // The lambdas capture handle and index the array at each call, so reads and writes
            // from elsewhere act on this slot directly.
            StateManager.Register(name + "/state", () => states[(int)handle].BreakerState, (value) => states[(int)handle].BreakerState = value);
            StateManager.Register(name + "/voltage", () => states[(int)handle].Voltage, (value) => states[(int)handle].Voltage = value);
            // Writing amp_draw adds the change from the previous value onto every input's amp_draw,
            // passing the load upstream; BeginUpdate clears it at the start of each frame so the
            // upstream total is rebuilt.
            StateManager.Register(name + "/amp_draw", () => states[(int)handle].AmpDraw, (value) =>
            {
                ref var state = ref states[(int)handle];
                // After BeginUpdate AmpDraw is 0. A write of 2 adds 2 to each input, then a write
                // of 5 adds only the 3 that changed.
                var delta = value - state.AmpDraw;
                state.AmpDraw = value;

                for (var i = 0; i < state.InputAmpDrawHandle.Length; i++)
                {
                    StateManager.GetValue(state.InputAmpDrawHandle[i], out float ampDraw);
                    ampDraw += delta;
                    StateManager.SetValue(state.InputAmpDrawHandle[i], ampDraw);
                }
            });

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (var i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }


        /// <summary>
        /// Writes the field directly rather than through the registered setter, so clearing it
        /// sends no negative delta to the inputs.
        /// </summary>
        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            states[(int)handle].AmpDraw = 0;
        }

        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            // An open breaker zeroes its voltage and load and skips reading its inputs.
            if (state.BreakerState == (int)BreakerState.Off)
            {
                states[(int)handle].Voltage = 0;
                states[(int)handle].AmpDraw = 0;
                return;
            }

            // Inputs at 24 and 28 give 28; with no inputs the voltage stays 0.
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
