/*
 * Tracks power and boot state for one backup HSI unit, held in a static one-element array. Create
 * names the unit after the instrument, binds its switch from inputs[0] and binds its voltage and
 * current handles, falling back to the global electrical readings. Update then checks power each
 * frame. Each check first copies the latest voltage and current, then decides whether the unit is
 * on and whether its boot deadline has passed.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.CompilerServices;
using System.Timers;

namespace Alvatec.InfiniteRunway
{
    public static class A320BackupHSI
    {
        /// <summary>
        /// Power record for the unit. As a struct in the states array, it only changes through
        /// states[0] or a ref parameter.
        /// </summary>
        struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public double BootDelay;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            StateHandle[] InputVoltageHandles;
            StateHandle[] InputAmpDrawHandles;
            float ampDraw, voltage;

            public StateHandle[] InputVoltageHandle
            {
                get { return InputVoltageHandles; }
                internal set { InputVoltageHandles = value; }
            }

            public StateHandle[] InputAmpDrawHandle
            {
                get { return InputAmpDrawHandles; }
                internal set { InputAmpDrawHandles = value; }
            }

            public float AmpDraw
            {
                get { return ampDraw; }
                internal set { ampDraw = value; }
            }

            public float Voltage
            {
                get { return voltage; }
                internal set { voltage = value; }
            }
        }

        static State[] states;

        /// <summary>
        /// The readings are copied before the on test, so the test always sees this call's voltage
        /// and current. A unit missing either handle array keeps its old readings and follows only
        /// its switch.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            if (state.InputVoltageHandle.Length != 0 && state.InputAmpDrawHandle.Length != 0)
            {
                state.Voltage = state.InputVoltageHandle[0].AsFloat;
                state.AmpDraw = state.InputAmpDrawHandle[0].AsFloat;
            }
            if (state.IsOn = ((state.InputVoltageHandle.Length > 0 && state.InputAmpDrawHandle.Length > 0) ? state.IsOnState.AsBoolean &&
                state.Voltage > 10 && state.AmpDraw > 0 : state.IsOnState.AsBoolean))
            {
                // The deadline starts at 2 s from Create, so a unit powered from the first frame
                // boots once game time passes 2 s. Later deadlines are set while the unit is
                // unpowered.
                if (state.BootTime > 0)
                {
                    state.IsBooted = YapGame.GameTime.TotalGameTime.TotalSeconds > state.BootTime;
                }
                else
                {
                    state.IsBooted = true;
                }
            }
            else
            {
                // While unpowered, the deadline becomes now plus the boot delay. For example, 2
                // at t = 30 s gives 32.
                state.BootTime = YapGame.GameTime.TotalGameTime.TotalSeconds + state.BootDelay;
                state.IsBooted = false;
            }
        }
        /// <summary>
        /// Must follow Create, which builds states. The ref lets each check change the stored
        /// struct.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            for (int i = 0; i < states.Length; i++)
            {
                CheckPowerStatus(ref states[i]);
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
        }

        /// <summary>
        /// inputs needs at least one element, because inputs[0] names the switch state. BootTime
        /// and BootDelay both start at 2 seconds.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states = new State[1];
            states[0].Name = "BACKUP HSI ELECTRICS" + " " + handle.Name;
            states[0].BootTime = 2.0f;
            states[0].BootDelay = 2.0f;

            states[0].IsOnState = StateStore.GetStateHandle(states[0].Name, inputs[0]);
            states[0].InputVoltageHandle = StateStore.GetStateHandles(StateStore.Query(states[0].Name, "voltage"));
            states[0].InputAmpDrawHandle = StateStore.GetStateHandles(StateStore.Query(states[0].Name, "de"));

            if (states[0].InputVoltageHandle.Length == 0)
                states[0].InputVoltageHandle = StateStore.GetStateHandles(StateStore.Query("ELEC VOLTAGE"));
            if (states[0].InputAmpDrawHandle.Length == 0)
                states[0].InputAmpDrawHandle = StateStore.GetStateHandles(StateStore.Query("ELEC TOTAL AMPS DRAW"));

            states[0].IsBooted = false;
        }
    }
}
