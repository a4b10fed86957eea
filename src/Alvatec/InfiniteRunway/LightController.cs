/*
 * Keeps on/off and electrical state for lights in a static array indexed by InstrumentHandle.
 * Create names a slot, registers its state, voltage and amp_draw entries with StateManager, and
 * resolves the voltage and amp_draw handles of each input. Update takes the highest input voltage
 * on each call and turns the light on above 12.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using System;

namespace Alvatec.InfiniteRunway
{
    public static class LightController
    {
        struct State
        {
            public string Name;

            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }

            public float Voltage;
            public float AmpDraw;
            
            public bool IsOn { get; internal set; }
        }

        static State[] states;

        static LightController()
        {
            // Capacity is fixed, so every handle cast to int must be below 2048.
            states = new State[2048];
        }

        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister(states[(int)handle].Name + "/state");
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;

            // The accessors index the static array on every call instead of holding a copy of the
            // struct, so they see the values Update writes later.
            StateManager.Register(name + "/state", () => states[(int)handle].IsOn, (value) => states[(int)handle].IsOn = value);
            StateManager.Register(name + "/voltage", () => states[(int)handle].Voltage, (value) => states[(int)handle].Voltage = value);
            StateManager.Register(name + "/amp_draw", () => states[(int)handle].AmpDraw, (value) => {
                ref State state = ref states[(int)handle];
                state.AmpDraw = value;

                // Each write to amp_draw adds the new value onto every input's amp_draw, passing
                // the draw upstream to the sources.
                for (int i = 0; i < state.InputAmpDrawHandle.Length; i++)
                {
                    StateManager.GetValue(state.InputAmpDrawHandle[i], out float current);
                    current += state.AmpDraw;

                    StateManager.SetValue(state.InputAmpDrawHandle[i], current);
                }
            });

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (int i = 0; i < inputs.Length; i++)
            {
                string input = inputs[i];

                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // This local copy is only read; every write goes back through states[...] so that it
            // persists.
            State state = states[(int)handle];

            float voltage = 0.0f;

            // If reading throws, voltage keeps the highest value read before the exception, so the
            // light is judged on partial input.
            try
            {
                for (int i = 0; i < state.InputVoltageHandle.Length; i++)
                {
                    // Inputs holding StateHandle.Invalid are skipped.
                    if (state.InputVoltageHandle[i] != StateHandle.Invalid)
                    {
                        StateManager.GetValue(state.InputVoltageHandle[i], out float current);
                        voltage = Math.Max(current, voltage);
                    }
                }
            }
            catch { }

            states[(int)handle].Voltage = voltage;

            // The test is strictly above 12: inputs at 11.5 and 14 give 14 and turn the light on,
            // while a lone 12.0 input, or no inputs at all (voltage 0), leaves it off.
            if (voltage > 12.0f)
            {
                states[(int)handle].IsOn = true;
            }
            else
            {
                states[(int)handle].IsOn = false;
            }
        }
    }
}
