/*
 * Runs the power logic for a display fed by named power inputs and, while powered, fills the
 * screen with the shared Boeing LCD background and blinks a short white line. Create registers the
 * on and booted states and resolves the input handles. Update reads those states back, decides
 * power from the highest input voltage, publishes the on flag and loads the fonts once. When
 * powered, it adds the frame's elapsed seconds to BootTime before drawing. Per-instance data lives
 * in an array indexed by the instrument handle, while fonts and the text buffer are static and
 * shared.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingEFB
    {
        enum Status
        {
            Off,
            Booting,
            On
        }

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

        /// <summary>
        /// Font ids for sizes 6 to 22; font6 being 0 marks the whole set as not loaded.
        /// </summary>
        private static int font6;
        private static int font7;
        private static int font8;
        private static int font10;
        private static int font11;
        private static int font12;
        private static int font13;
        private static int font14;
        private static int font16;
        private static int font18;
        private static int font22;

        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {
            states[(int)handle].Name = name;
            states[(int)handle].IsOnState = StateManager.Register($"{name}/on", false);
            states[(int)handle].IsBootedState = StateManager.Register($"{name}/isbooted", false);

            states[(int)handle].InputVoltageHandle = new StateHandle[inputs.Length];
            states[(int)handle].InputAmpDrawHandle = new StateHandle[inputs.Length];

            for (var i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle($"{input}/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle($"{input}/amp_draw");
            }
        }

        /// <summary>
        /// The unit is powered only above 23 volts on its best input; an off-to-on change resets
        /// BootTime to 0, and a booted state pins it at float.MaxValue.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {

            var on = false;

            var voltage = 0f;
            for (var i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float value);
                voltage = Math.Max(value, voltage);
            }

            state.Voltage = voltage;
            if (state.Voltage > 23f)
                on = true;

            if (!on)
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

                state.AmpDraw = 2f;
            }

            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Indexed by (int)handle, so handles must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];
        private static StringBuilder stringBuilder = new StringBuilder();

        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref var state = ref states[(int)handle];
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // All eleven sizes load together on first use, gated only by font6.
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

            var black = Color.Black;
            var white = Color.White;

            // When unpowered, the booted flag is cleared and published and drawing is skipped.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            var rect = new Rectangle(0, 0, width, height);

            rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor);

            // Counts seconds since power came on; at 60 frames per second each call adds about
            // 0.0167.
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;

            // TickCount is in milliseconds, so integer division by 500 and a parity test show the
            // line for 500 ms and hide it for the next 500 ms; at 1234 ms the quotient 2 is even
            // and the line draws, while at 1600 ms the quotient 3 hides it.
            if (Environment.TickCount / 500 % 2 == 0)
            {
                rc.BeginPath();
                // A horizontal stroke 10 pixels long, from x = 15 to x = 25 at y = 10, one pixel
                // wide.
                rc.MoveTo(15, 10);
                rc.LineTo(25, 10);
                rc.Stroke(Color.White, 1);
            }


        }

        /// <summary>
        /// Does nothing, so the registered states, the array slot and the cached fonts all remain
        /// after the instance goes away.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {

        }
    }
}
