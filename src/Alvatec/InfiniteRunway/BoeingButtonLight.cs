/*
 * Draws an orange button light for each instrument handle, following a bool aircraft state named
 * by the instrument's binding state. Create registers the on, isbooted and binding states and
 * resolves the power inputs. Update reads the flags and decides power from the highest input
 * voltage via CheckPowerStatus. While powered, it clears to black, resolves the binding on demand,
 * and fills orange when the bound value is true or during the first 5 seconds after power-on.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingButtonLight
    {
        private struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle BindingPropertyNameState;
            public StateHandle BindingState;
            public StateHandle[] InputVoltageHandle { get; set; }
            public StateHandle[] InputAmpDrawHandle { get; set; }

            public float AmpDraw { get; set; }
            public float Voltage { get; set; }
        }

        static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Shared font id, requested once while it is still 0.
        /// </summary>
        private static int font6;
        /// <summary>
        /// One slot per instrument handle, so a handle cast to int must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // Invalid marks the binding as not yet resolved, so Update looks it up once a name is
            // present.
            states[(int)handle].BindingState = StateHandle.Invalid;

            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register(name + "/isbooted", false);

            states[(int)handle].BindingPropertyNameState = StateManager.Register(name + "/binding", string.Empty);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (int inputIndex = 0; inputIndex < inputs.Length; inputIndex++)
            {
                var input = inputs[inputIndex];

                states[(int)handle].InputVoltageHandle[inputIndex] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[inputIndex] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            string name = states[(int)handle].Name;
            StateManager.Unregister(name + "/on");
            StateManager.Unregister(name + "/isbooted");
            StateManager.Unregister(name + "/binding");
        }

        /// <summary>
        /// Powers on when the highest input voltage exceeds 23; with a single input at 24 it turns
        /// on. BootTime restarts at 0 only on the transition from off to on, and both flags drop
        /// when the voltage is at or below 23.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool isbooted = false;

            float maxVoltage = 0;
            for (int voltageIndex = 0; voltageIndex < state.InputVoltageHandle.Length; ++voltageIndex)
            {
                StateManager.GetValue(state.InputVoltageHandle[voltageIndex], out float voltage);
                maxVoltage = Math.Max(voltage, maxVoltage);
            }

            state.Voltage = maxVoltage;

            if (state.Voltage > 23f)
            {
                isbooted = true;
            }

            if (!isbooted)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                if (!state.IsOn)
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
            if (font6 == 0)
            {
                font6 = rc.GetFont("B612-Regular", 6);
            }

            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Unpowered: isbooted is written back as false and nothing is drawn.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;

                StateManager.SetValue(state.IsBootedState, state.IsBooted);

                return;
            }

            // Counts only powered time, because losing power resets BootTime to 0 above.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;


            rc.DrawRectangle(0, 0, width, height, Microsoft.Xna.Framework.Color.Black, Microsoft.Xna.Framework.Color.Transparent, 1, 0, 0, 0, 0);

            bool onState = false;
            // Looked up under aircraft/0/ plus the configured name. An empty name leaves it
            // Invalid, and the lookup is retried next frame.
            if (state.BindingState == StateHandle.Invalid)
            {
                StateManager.GetValue(state.BindingPropertyNameState, out string binding);
                if (!string.IsNullOrEmpty(binding))
                {
                    state.BindingState = StateManager.GetHandle("aircraft/0/" + binding);
                }
            }

            if (state.BindingState != StateHandle.Invalid)
            {
                // Read as a bool whatever the bound state's type.
                StateManager.GetValue(state.BindingState, out bool visible);
                onState = visible;
            }

            // Forces the light on for the first 5 seconds after power-on; at 3.2 seconds it is lit
            // even if the binding is false.
            if (state.BootTime < 5.0)
            {
                onState = true;
            }

            if (onState)
            {
                rc.DrawRectangle(0, 0, width, height, Microsoft.Xna.Framework.Color.Orange, Microsoft.Xna.Framework.Color.Transparent, 1, 0, 0, 0, 0);
            }
        }
    }
}
