/*
 * Drives a standby engine indicator whose data for each instance lives in a static State array
 * indexed by the instrument handle. Create registers the instance's on and isbooted flags and
 * resolves a voltage handle for each named input. Update reads back the published flags,
 * recomputes power from the highest input voltage and republishes the flags. While powered, it
 * paints a dark panel with six red labels. Fonts are static and load on the first Update, so every
 * instance shares them.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingEngineStandbyIndicator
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
        /// <summary>
        /// Each handle is cast to an index into this array, so a handle must be in 0 to 2047.
        /// Entries stay zeroed structs until Create fills them.
        /// </summary>
        static State[] states = new State[2048];

        // Fonts
        private static int font14;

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
            // Removes the entry registered as name plus "/on". The isbooted entry and the array
            // slot are left as they are.
            StateManager.Unregister(states[((int)handle)].Name + "/on");
        }

        /// <summary>
        /// Takes the highest voltage over all inputs, so one live input is enough. Inputs of 22 and
        /// 28 give 28, which is over 23 and powers the unit; no inputs at all leave 0 and keep it
        /// off. A change from off to on resets BootTime to 0, and losing power clears both IsOn and
        /// IsBooted.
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
            if (font14 == 0)
            {
                font14 = rc.GetFont("B612-Regular", 14);
            }

            // ctx is a ref into the array, so every write below lands in the instance's stored
            // State.
            ref State ctx = ref states[(int)handle];

            // Find Power and Start Boot
            StateManager.GetValue(ctx.IsOnState, out ctx.IsOn);
            // Reloading the published flags first lets CheckPowerStatus compare against the IsOn
            // stored last frame and catch the change from off to on.
            StateManager.GetValue(ctx.IsBootedState, out ctx.IsBooted);
            CheckPowerStatus(ref ctx);
            StateManager.SetValue(ctx.IsOnState, ctx.IsOn);

            // While unpowered, the booted flag is cleared and published, and nothing is drawn.
            if (!states[(int)handle].IsOn)
            {
                ctx.IsBooted = false;
                ctx.BootTime = 0;
                StateManager.SetValue(ctx.IsBootedState, ctx.IsBooted);
                return;
            }

            // No update black out
            rc.DrawRectangle(0, 0, width, height, new Color(0x10, 0x10, 0x10), Color.Transparent, 1f, 0, 0, 0, 0);

            var textColor = new Color(0xFF, 0xEF, 0xC8);

            {
                // Labels go in two 40 by 83 columns at x 8 and x 235. The upper pair is
                // right-aligned; the lower pair is centred.
                rc.DrawString("110", 8, 16, 40, 83, font14, Color.Red, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                rc.DrawString("110", 235, 16, 40, 83, font14, Color.Red, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

                rc.DrawString("850", 8, 137, 40, 83, font14, Color.Red, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
                rc.DrawString("850", 235, 137, 40, 83, font14, Color.Red, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

                // The higher limit sits at the top of the 850 label's box, above that label.
                rc.DrawString("946", 8, 137, 40, 83, font14, Color.Red, TextFormatFlags.Right | TextFormatFlags.Top);
                rc.DrawString("946", 235, 137, 40, 83, font14, Color.Red, TextFormatFlags.Right | TextFormatFlags.Top);
            }
        }
    }
}
