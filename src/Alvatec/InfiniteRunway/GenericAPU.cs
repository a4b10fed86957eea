/*
 * Simulates an auxiliary power unit for each instrument handle, keeping each handle's data in one
 * slot of a static array. Create registers the electrical entries plus switch_state, state and
 * rpm. Update reads these back every frame, so values written elsewhere through StateManager take
 * effect. It requires an input bus above 23 V and advances a state machine driven by switch
 * transitions. RPM moves exponentially toward its target, and Update sets the unit's output
 * voltage (0, or 24.8 V once running) before writing state, switch and RPM back. BeginUpdate
 * zeroes AmpDraw before each Update.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class GenericAPU
    {
        /// <summary>
        /// Stored as an int in State.ApuState and in the "state" entry, so the order of members
        /// fixes the stored values: Off 0, Starting 1, On 2, Cooldown 3.
        /// </summary>
        public enum APUState
        {
            Off,
            Starting,
            On,
            Cooldown,
        }

        /// <summary>
        /// Read by casting the "switch_state" int: Off 0, Start 1, On 2.
        /// </summary>
        public enum APUSwitchState
        {
            Off,
            Start,
            On,
        }

        struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            public float Voltage;
            public float AmpHour;
            public float AmpDraw;

            /// <summary>
            /// Kept as ints because they round-trip through StateManager entries that are
            /// registered with the int 0.
            /// </summary>
            public int ApuState;
            public int ApuSwitchState;
            public float ApuRPM;
            public Guid AircraftID;

            public StateHandle ApuStateHandle;
            public StateHandle ApuSwitchHandle;
            public StateHandle ApuRPMHandle;

            // internal
            internal int lastApuSwitchState;

            // Power
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }

            // Misc
            public string AircraftPath;
            public StateHandle APUSoundHandle;
        }

        /// <summary>
        /// One slot per handle, indexed by the handle cast to int, so handles must be below 2048.
        /// </summary>
        static State[] states = new State[2048];

        static GenericAPU()
        {

        }

        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister($"{states[(int)handle].Name}/voltage");
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // Keeps the part of name before "systems"; if name lacks "systems", IndexOf returns -1
            // and Substring throws.
            states[(int)handle].AircraftPath = name.Substring(0, name.IndexOf("systems"));
            states[(int)handle].Name = name;
            states[(int)handle].Voltage = 24;
            states[(int)handle].AmpHour = 20;
            StateManager.Register($"{name}/voltage", () => states[(int)handle].Voltage, value => states[(int)handle].Voltage = value);
            StateManager.Register($"{name}/amp_hour", () => states[(int)handle].AmpHour, value => states[(int)handle].AmpHour = value);
            StateManager.Register($"{name}/amp_draw", () => states[(int)handle].AmpDraw, value => states[(int)handle].AmpDraw = value);

            // Create persistent handles
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                string item = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle($"{item}/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle($"{item}/amp_draw");
            }

            // Register with an initial value returns the handle, so each entry starts at 0: switch
            // Off, state Off and RPM 0.
            states[(int)handle].ApuSwitchHandle = StateManager.Register($"{name}/switch_state", 0);
            states[(int)handle].ApuStateHandle = StateManager.Register($"{name}/state", 0);
            states[(int)handle].ApuRPMHandle = StateManager.Register($"{name}/rpm", 0.0f);

            states[(int)handle].APUSoundHandle = StateHandle.Invalid;
        }

        /// <summary>
        /// The input bus counts as powered above 23 V; state.Voltage first takes the highest input
        /// value, and Update may then overwrite it.
        /// </summary>
        static void CheckPowerStatus(ref State state)
        {
            bool pwr_ok = false;
            float maxVolt = 0;
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateHandle item = state.InputVoltageHandle[i];
                StateManager.GetValue(item, out float itemVolt);
                maxVolt = Math.Max(itemVolt, maxVolt);
            }
            state.Voltage = maxVolt;

            if (state.Voltage > 23)
                pwr_ok = true;

            if (!pwr_ok)
            {
                state.IsOn = false;
                state.IsBooted = false;
                return;
            }
            else
            {
                if (!state.IsOn)
                {
                    // Turning on
                    state.BootTime = 0;
                    state.IsOn = true;
                }
                state.AmpDraw = 2;
            }

            if (state.IsBooted)
                state.BootTime = float.MaxValue;
        }

        public static void BeginUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            states[(int)handle].AmpDraw = 0;
        }

        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {
            ref State state = ref states[(int)handle];
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height)
        {
            ref State state = ref states[(int)handle];

            // These overwrite the struct fields with the current entry values before any logic
            // runs.
            StateManager.GetValue(state.ApuStateHandle, out state.ApuState);
            StateManager.GetValue(state.ApuSwitchHandle, out state.ApuSwitchState);
            StateManager.GetValue(state.ApuRPMHandle, out state.ApuRPM);

            bool update_state = false;
            bool update_sw_state = false;
            CheckPowerStatus(ref state);
            // When unpowered, Update returns before the state machine, so RPM stays frozen and
            // lastApuSwitchState is not updated. A switch change made while unpowered is therefore
            // treated as a transition once power returns.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }
            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Off→Start, or On→Start while the APU is Off, begins Starting. Start or On→Off gives
            // Cooldown, or Off directly. Off→On leaves the APU Off. Start→On changes nothing.
            if (state.lastApuSwitchState != state.ApuSwitchState)
            {
                APUSwitchState lastSwitchState = (APUSwitchState)state.lastApuSwitchState;
                APUSwitchState curSwitchState = (APUSwitchState)state.ApuSwitchState;

                if (lastSwitchState == APUSwitchState.Off && curSwitchState == APUSwitchState.Start || state.ApuState == (int)APUState.Off && lastSwitchState == APUSwitchState.On && curSwitchState == APUSwitchState.Start)
                {
                    state.ApuState = (int)APUState.Starting;
                    update_state = true;
                }
                else if ((lastSwitchState == APUSwitchState.Start || lastSwitchState == APUSwitchState.On) && curSwitchState == APUSwitchState.Off)
                {
                    // For example, switching off at 50 RPM enters Cooldown to spool down, while
                    // switching off at 5 RPM goes straight to Off.
                    if (state.ApuRPM > 10)
                    {
                        state.ApuState = (int)APUState.Cooldown;
                        update_state = true;
                    }
                    else
                    {
                        state.ApuState = (int)APUState.Off;
                        update_state = true;
                    }

                }
                else if (lastSwitchState == APUSwitchState.Off && curSwitchState == APUSwitchState.On)
                {
                    state.ApuState = (int)APUState.Off;
                    update_state = true;
                }
            }

            APUState apu_state = (APUState)state.ApuState;
            if (apu_state == APUState.Starting)
            {
                int apu_rpm_tgt = 100;
                // Each frame closes a fraction of the gap to the target equal to the elapsed
                // seconds. Reaching within 0.1 of 100 from 0 means shrinking the gap a
                // thousandfold, which takes about ln 1000 ≈ 6.9 s of game time.
                state.ApuRPM += ((apu_rpm_tgt - state.ApuRPM) * (float)gameTime.ElapsedGameTime.TotalSeconds);

                if (state.ApuRPM > 99.9)
                {
                    state.ApuState = (int)APUState.On;
                    update_state = true;
                }
                // The unit gives no output voltage while starting.
                states[(int)handle].Voltage = 0;
            }
            else if (apu_state == APUState.On)
            {
                // Once running, the switch is reported as On; it is written back at the end of
                // Update.
                if (state.ApuSwitchState != (int)APUSwitchState.On)
                {
                    state.ApuSwitchState = (int)APUSwitchState.On;
                    update_sw_state = true;
                }

                // At 99 RPM or below the voltage keeps the input value set by CheckPowerStatus.
                if (state.ApuRPM > 99)
                    states[(int)handle].Voltage = 24.8f;
            }
            else if (apu_state == APUState.Cooldown)
            {
                int apu_rpm_tgt = 0;
                state.ApuRPM += ((apu_rpm_tgt - state.ApuRPM) * (float)gameTime.ElapsedGameTime.TotalSeconds);

                // Spooling down from 100 to below 10 takes about ln 10 ≈ 2.3 s.
                if (state.ApuRPM < 10)
                {
                    state.ApuState = (int)APUState.Off;
                    update_state = true;
                }
            }
            else if (apu_state == APUState.Off)
            {
                // RPM keeps decaying toward 0 while Off, including after a start that was aborted.
                int apu_rpm_tgt = 0;
                state.ApuRPM += ((apu_rpm_tgt - state.ApuRPM) * (float)gameTime.ElapsedGameTime.TotalSeconds);
                states[(int)handle].Voltage = 0;
            }

            // The lookup is retried on every Update while the handle is still Invalid.
            if (state.APUSoundHandle == StateHandle.Invalid)
                state.APUSoundHandle = StateManager.GetHandle($"{state.AircraftPath}sounds/emitters/exterior/apu");

            // The sound follows apu_state, which is captured after switch transitions but before
            // this frame's Starting→On or Cooldown→Off change.
            if (state.APUSoundHandle != StateHandle.Invalid)
                StateManager.SetValue(state.APUSoundHandle, (apu_state == APUState.Starting || apu_state == APUState.On) ? 1.0f : 0.0f);

            // Stored after the forced switch to On, so that change is not seen as a transition on
            // the next frame.
            state.lastApuSwitchState = state.ApuSwitchState;
            // The switch and state entries are written only when they change, while RPM is written
            // every frame.
            if (update_sw_state)
                StateManager.SetValue(state.ApuSwitchHandle, state.ApuSwitchState);
            if (update_state)
                StateManager.SetValue(state.ApuStateHandle, state.ApuState);
            StateManager.SetValue(state.ApuRPMHandle, state.ApuRPM);
        }
    }
}
