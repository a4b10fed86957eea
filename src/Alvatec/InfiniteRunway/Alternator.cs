/*
 * Models an alternator as a per-handle voltage source. Create publishes voltage, amp-hour and
 * amp-draw through getter and setter lambdas over the states array. It then finds the aircraft's
 * engines from the part of the name before "systems". Each Update sets 28 volts when any engine
 * turns above 450 rpm and 0 otherwise. With no engines found, Update sets 28 volts. BeginUpdate
 * zeroes AmpDraw at the start of a frame.
 */
using System;

using Microsoft.Xna.Framework;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Alternator
    {
        private struct State
        {
            public string Name;

            public float Voltage;
            public float AmpHour;

            public float AmpDraw;

            /// <summary>
            /// One RPM handle per engine, left null when the engine count reads 0.
            /// </summary>
            public StateHandle[] engineRPMStates;
        }

        private static State[] states = new State[2048];

        static Alternator()
        {
        }

        /// <summary>
        /// Removes the voltage entry registered under this instance's name.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister(states[(int)handle].Name + "/voltage");
        }

        /// <summary>
        /// The name must contain "systems"; otherwise IndexOf gives -1 and Substring throws. For
        /// "aircraft/0/systems/elec/alt", the prefix is "aircraft/0/", the count comes from
        /// "aircraft/0/systems/engines/engine_count" and engine 0 reads
        /// "aircraft/0/systems/engines/0/rpm".
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].Voltage = 24;
            states[(int)handle].AmpHour = 20;

            // The lambdas capture the handle and index the array on each call, so the registry
            // always sees the live element.
            StateManager.Register(name + "/voltage", () => states[(int)handle].Voltage, (value) => states[(int)handle].Voltage = value);
            StateManager.Register(name + "/amp_hour", () => states[(int)handle].AmpHour, (value) => states[(int)handle].AmpHour = value);
            StateManager.Register(name + "/amp_draw", () => states[(int)handle].AmpDraw, (value) => states[(int)handle].AmpDraw = value);

            var systemPath = name.Substring(0, name.IndexOf("systems"));

            StateManager.GetValue(StateManager.GetHandle(systemPath + "systems/engines/engine_count"), out int engineCount);

            if (engineCount != 0)
            {
                states[(int)handle].engineRPMStates = new StateHandle[engineCount];

                for (int i = 0; i < engineCount; i++)
                {
                    var microPath = $"{systemPath}systems/engines/{i}/rpm";

                    states[(int)handle].engineRPMStates[i] = StateManager.GetHandle(microPath);
                }
            }
        }

        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            ref State state = ref states[(int)handle];

            state.AmpDraw = 0;
        }

        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            ref State state = ref states[(int)handle];
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // state is a copy used only for reading the RPM handles; writes go through states[...]
            // so they persist.
            var state = states[(int)handle];

            states[(int)handle].Voltage = 0;

            if (state.engineRPMStates != null && state.engineRPMStates.Length > 0)
            {
                bool started = false;
                // Stops at the first engine above 450 rpm; if none exceeds it, started ends false.
                for (int z = 0; z < state.engineRPMStates.Length; z++)
                {
                    StateManager.GetValue(state.engineRPMStates[z], out float rpm);

                    if (rpm > 450)
                    {
                        started = true;
                        break;
                    }
                    else
                    {
                        started = false;
                    }
                }

                if (started)
                {
                    states[(int)handle].Voltage = 28;
                }
                else
                {
                    states[(int)handle].Voltage = 0;
                }
            }
            else
            {
                states[(int)handle].Voltage = 28;
            }
        }
    }
}
