/*
 * Drives a landing altitude display whose State for each handle sits in a static array of 2048
 * entries. Create registers the on and isbooted flags and gathers voltage handles for the named
 * inputs. Each Update reloads those flags, takes the highest input voltage, marks the unit on
 * above 23 and republishes the flags. When powered, it fills the whole area with one background
 * colour. While unpowered, it clears and publishes the booted flag and draws nothing.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingLandingAltitudeDisplay
    {
        struct State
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


        static StringBuilder stringBuilder = new StringBuilder();
        static State[] states = new State[2048];

        // Fonts
        private static int font6;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register<bool>($"{name}/on", false);
            states[(int)handle].IsBootedState = StateManager.Register<bool>($"{name}/isbooted", false);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (int i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];

                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle($"{input}/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle($"{input}/amp_draw");
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            // Only the name plus "/on" entry is unregistered; the isbooted entry and the stored
            // State stay in place.
            StateManager.Unregister(states[((int)handle)].Name + "/on");
        }

        /// <summary>
        /// The first change from off to on sets BootTime to 0. A stored true booted flag pins it at
        /// float.MaxValue instead.
        /// </summary>
        static void CheckPowerStatus(ref State state)
        {
            var isOn = false;
            var v = 0.0f;

            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float iv);
                v = Math.Max(iv, v);
            }
            state.Voltage = v;

            if (state.Voltage > 23)
                isOn = true;

            if (!isOn)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                if (state.IsOn == false)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2;
            }

            if (state.IsBooted)
                state.BootTime = float.MaxValue;
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // Check for fonts
            if (font6 == 0)
            {
                // font6 is static, so the first Update of any instance loads it for all of them.
                // Zero marks it as not yet loaded.
                font6 = rc.GetFont("B612-Regular", 6);
            }

            // state aliases the array slot, so CheckPowerStatus and the writes below update the
            // stored instance directly.
            ref State state = ref states[(int)handle];

            // Find Power and Start Boot
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            CheckPowerStatus(ref state);
            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Reads the same slot that state aliases, so it sees the IsOn just set by
            // CheckPowerStatus.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            // No update black out
            rc.DrawRectangle(0, 0, width, height, new Color(41, 28, 37), Color.Transparent, 1f, 0, 0, 0, 0);
        }
    }
}
