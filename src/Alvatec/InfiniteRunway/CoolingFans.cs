/*
 * Simulates a bank of cooling fans for each instrument handle, keeping each handle's data in one
 * slot of a static array. Create registers the voltage, amp_hour and amp_draw entries and looks up
 * handles for each input bus. Each frame BeginUpdate sets AmpDraw to zero, and then Update takes
 * the highest input voltage and switches the fans on above 23 V with a 2 A draw. Update also
 * drives the interior fans sound emitter. Create must run for a handle before Update, because
 * Update reads the input handle arrays that Create builds.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class CoolingFans
    {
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

            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }

            public string AircraftPath { get; internal set; }
            public StateHandle FansSoundHandle;
        }

        /// <summary>
        /// One slot per handle, indexed by the handle cast to int, so handles must be below 2048.
        /// </summary>
        static State[] states = new State[2048];

        static CoolingFans()
        {

        }

        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister($"{states[(int)handle].Name}/voltage");
        }

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            // Keeps the part of name before "systems", so "aircraft/0/systems/fans" gives
            // "aircraft/0/"; if name lacks "systems", IndexOf returns -1 and Substring throws.
            states[(int)handle].AircraftPath = name.Substring(0, name.IndexOf("systems"));
            states[(int)handle].Name = name;
            states[(int)handle].Voltage = 24;
            states[(int)handle].AmpHour = 20;
            // The getter and setter index the array on every call instead of capturing a copy,
            // because State is a struct and a copy would not see later updates.
            StateManager.Register($"{name}/voltage", () => states[(int)handle].Voltage, value => states[(int)handle].Voltage = value);
            StateManager.Register($"{name}/amp_hour", () => states[(int)handle].AmpHour, value => states[(int)handle].AmpHour = value);
            StateManager.Register($"{name}/amp_draw", () => states[(int)handle].AmpDraw, value => states[(int)handle].AmpDraw = value);

            // Create persistent handles
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            // The two handle arrays run parallel to inputs, so index i in each refers to the bus
            // inputs[i].
            for (int i = 0; i < inputs.Length; i++)
            {
                string item = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle($"{item}/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle($"{item}/amp_draw");
            }

            states[(int)handle].FansSoundHandle = StateHandle.Invalid;
        }

        /// <summary>
        /// The unit is powered when the highest input voltage is above 23; for example, inputs of 0
        /// V and 24.5 V give 24.5 and the fans run, while exactly 23 V or an empty input list
        /// leaves them off.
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
                // BootTime is reset only on the off-to-on transition, not on every powered frame.
                if (!state.IsOn)
                {
                    // Turning on
                    state.BootTime = 0;
                    state.IsOn = true;
                }
                // BeginUpdate has already zeroed AmpDraw, so the reported draw is 2 only on
                // powered frames and 0 otherwise.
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
            // A ref local, so CheckPowerStatus writes into the array slot and not into a copy.
            ref State state = ref states[(int)handle];

            CheckPowerStatus(ref state);
            StateManager.SetValue(state.IsOnState, state.IsOn);

            // The lookup is retried on every Update while the handle is still Invalid, so a sound
            // entry that appears later is picked up.
            if (state.FansSoundHandle == StateHandle.Invalid)
                state.FansSoundHandle = StateManager.GetHandle($"{state.AircraftPath}sounds/emitters/interior/fans");
            // The emitter gets 1.0 while the fans are on and 0.0 while they are off.
            if (state.FansSoundHandle != StateHandle.Invalid)
                StateManager.SetValue(state.FansSoundHandle, state.IsOn ? 1.0f : 0.0f);
        }
    }
}
