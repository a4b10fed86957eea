/*
 * Models an electrical bus that carries the highest voltage among its inputs and passes the load
 * written to it up to each input. Voltage and amp_draw are exposed through lambdas over a
 * per-handle struct slot. BeginUpdate zeroes the load each frame, consumers then write amp_draw,
 * and Update republishes the voltage.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class ElectricalBus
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

            public float Voltage;

            public float AmpDraw;
        }

        /// <summary>
        /// Indexed by the cast InstrumentHandle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister(states[(int)handle].Name + "/voltage");
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            // The lambdas index the array on each call, so outside reads and writes act on this
            // slot.
            StateManager.Register(name + "/voltage", () => states[(int)handle].Voltage, (value) => states[(int)handle].Voltage = value);
            // Each write adds the change in load to every input, so a bus fed by two sources
            // reports the full load on both.
            StateManager.Register(name + "/amp_draw", () => states[(int)handle].AmpDraw, (value) =>
            {
                ref var state = ref states[(int)handle];
                // With AmpDraw at 0 after BeginUpdate, writing 4 then 6 adds 4 and then 2 to each
                // input, 6 in total.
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
        /// Sets the field directly, bypassing the setter, so no negative delta reaches the inputs.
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

            // Inputs at 24 and 0 give 24; a bus with no inputs reads 0.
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
