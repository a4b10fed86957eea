/*
 * Models a panel instrument whose only behavior is tracking power. Each frame Update reads its
 * stored on and booted flags and recomputes power from the highest voltage among its inputs. It
 * writes the on flag back and, when powered, draws a black rectangle over the whole area. Create
 * must run for a handle before Update, because it registers that handle's "/on" and "/isbooted"
 * states and resolves each input's "/voltage" and "/amp_draw" handles.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using static Alvatec.InfiniteRunway.InstrumentUtils;

namespace Alvatec.InfiniteRunway
{
    public static class Boeing757BlankAnnunciator
    {
        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// One slot per instrument handle, with the handle value used directly as the index, so
        /// handles must lie in 0 to 2047.
        /// </summary>
        private static State[] states = new State[2048];

        private struct State
        {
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

        private static int font6;

        /// <summary>
        /// An empty inputs array leaves no voltage sources, so CheckPowerStatus reads 0 and the
        /// instrument never powers on.
        /// </summary>
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register<bool>(name + "/on", false);
            states[(int)handle].IsBootedState = StateManager.Register<bool>(name + "/isbooted", false);
            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];
            for (int i = 0; i < inputs.Length; i++)
            {
                var inputname = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(inputname + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(inputname + "/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            StateManager.Unregister(states[(int)handle].Name + "/on");
        }

        ///<summary>
        /// Determines if an item has power, and whether it is on or off.
        ///</summary>
        private static void CheckPowerStatus(ref State state)
        {
            // Power comes from the strongest input, not the sum. Inputs at 0 and 28 give 28, which
            // is above 23 and powers the unit, while a best input of exactly 23 leaves it off.
            var powered = false;

            var voltage = 0f;
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float inputvoltage);
                voltage = Math.Max(inputvoltage, voltage);
            }

            state.Voltage = voltage;

            if (state.Voltage > 23)
            {
                powered = true;
            }

            if (powered == false)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                // Only a change from off to powered restarts BootTime. If the stored "/on" flag
                // was cleared elsewhere while voltage holds, the unit restarts from zero here.
                if (state.IsOn == false)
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

            // A ref into the array, so changes made here and inside CheckPowerStatus land in the
            // stored slot instead of a copy of the struct.
            ref var state = ref states[(int)handle];

            // Stored flags are loaded first so CheckPowerStatus can tell a fresh power-up from a
            // unit already on; its result is then written back for other readers.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            CheckPowerStatus(ref state);
            StateManager.SetValue(state.IsOnState, state.IsOn);

            if (states[(int)handle].IsOn == false)
            {
                // Zeroing these while off means the next power-up always starts a full boot.
                state.IsBooted = false;
                state.BootTime = 0f;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            rc.DrawRectangle(0, 0, width, height, Color.Black, Color.Transparent, 1, 0f, 0f, 0f, 0f);
        }
    }
}
