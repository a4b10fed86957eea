/*
 * Simulates a power-dependent display for each instrument handle, keeping its data in a fixed
 * array slot indexed by the handle. Create registers the shared on/booted flags and resolves the
 * power inputs. Each frame, Update reads those flags back from StateManager, recomputes power from
 * the input voltages, writes IsOn back and advances the boot clock. Render then draws a blank,
 * loading or message screen from that state, so Update should run before Render.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class A350OIS
    {
        static StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Font ids come from rc.GetFont and are shared by every instrument; zero means they have
        /// not been loaded yet.
        /// </summary>
        static int font6;
        static int font7;
        static int font8;
        static int font10;
        static int font11;
        static int font12;
        static int font13;
        static int font14;
        static int font16;
        static int font18;
        static int font22;

        private struct State
        {
            public string Name;

            public bool IsOn;
            public double BootTime;
            public bool IsBooted;

            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
        }

        private enum Status
        {
            Off = 0,
            Booting = 1,
            On = 2
        }

        /// <summary>
        /// Slots are indexed by (int)handle, so a handle of 2048 or more throws
        /// IndexOutOfRangeException.
        /// </summary>
        static State[] states = new State[2048];

        /// <summary>
        /// Each input name is a power source prefix, so the input "bus1" resolves to the
        /// "bus1/voltage" and "bus1/amp_draw" handles; both flags start as false.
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
                string input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }


        /// <summary>
        /// Takes the highest input voltage, so a single source is enough. With inputs of 0 V and 28
        /// V, v becomes 28, which is above 23, so the unit powers on; with no inputs, v stays 0 and
        /// it stays off.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool shouldBeOn = false;
            //Check if we have power

            float v = 0;
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                float value;
                StateManager.GetValue(state.InputVoltageHandle[i], out value);
                v = Math.Max(value, v);
            }
            state.Voltage = v;
            if (state.Voltage > 23)
            {
                shouldBeOn = true;
            }

            //Check whether we should be on or off
            if (!shouldBeOn)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {
                // BootTime is reset only on the off-to-on transition, so a unit that stays powered
                // keeps counting.
                if (!state.IsOn) //this means we just turned on
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }
                // AmpDraw is set only while powered; when power drops, it keeps its previous
                // value.
                state.AmpDraw = 2;
            }

            if (state.IsBooted)
            {
                // A booted unit gets a huge boot time, which makes Render skip past the loading
                // screen.
                state.BootTime = float.MaxValue;
            }
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            // The ref local lets CheckPowerStatus and the later assignments change the array slot
            // itself.
            ref var state = ref states[(int)handle];

            // The flags are read first so that changes made elsewhere to the shared state are
            // honoured before power is recomputed.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);
            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Fonts load on the first Update only, using the first RenderingContext passed in.
            if (font6 == 0)
            {
                font6 = rc.GetFont("B612-Regular", 6);
                font7 = rc.GetFont("B612-Regular", 7);
                font8 = rc.GetFont("B612-Regular", 8);

                font10 = rc.GetFont("B612-Regular", 10);
                font11 = rc.GetFont("B612-Regular", 11);
                font12 = rc.GetFont("B612-Regular", 12);
                font13 = rc.GetFont("B612-Regular", 13);
                font14 = rc.GetFont("B612-Regular", 14);
                font16 = rc.GetFont("B612-Regular", 16);
                font18 = rc.GetFont("B612-Regular", 18);
                font22 = rc.GetFont("B612-Regular", 22);
            }

            // When unpowered, boot progress is cleared and published, so the next power-up starts
            // loading again from zero.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);

                return;
            }

            // Render compares these accumulated seconds against 2 and 15.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];

            Color bgStencilColor = Color.Black;
            Color whiteStencilColor = Color.White;

            Rectangle all = new Rectangle(0, 0, width, height);

            // This rectangle is drawn before the power check, so it appears even when the unit is
            // off.
            rc.DrawRectangle(all, bgStencilColor, Color.Transparent);

            if (!states[(int)handle].IsOn)
            {
                return;
            }

            var bootTime = state.BootTime;

            // At a bootTime of 1 only the dark fill shows, at 5 the loading text is added, and at
            // 20 the orange message is shown.
            if (bootTime < 15)
            {
                rc.FillRectangle(0, 0, width, height, new Color(16, 16, 16));

                if (bootTime > 2)
                    rc.DrawString("OIS MENU\nLOADING", 0, 0, width, height, font8, Color.White, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

                return;
            }

            rc.DrawString("OIS NOT AVAIL", 0, 0, width, height, font8, Color.Orange, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);
        }



        public static void Destroy(InstrumentHandle handle)
        {

        }
    }
}
