/*
 * Drives a transponder display that uses the same power logic as the other instruments. State for
 * each handle sits in a static 2048-entry array, Create registers the on and isbooted flags, and
 * input voltage handles are resolved from each input name plus "/voltage". Update loads all fonts
 * once, reloads and recomputes the power flags, and returns early while the highest input voltage
 * is 23 or below. When powered, it fills the background, writes a title centred along the top, and
 * draws the text 1200 in an LCD font under a translate and scale transform.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingTransponderDisplay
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
        /// <summary>
        /// lcd holds a separate font face, loaded at size 18 and then enlarged by PushScale when
        /// drawn.
        /// </summary>
        private static int lcd;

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
            // Unregisters the name plus "/on" entry; the isbooted entry is not touched here.
            StateManager.Unregister(states[((int)handle)].Name + "/on");
        }

        /// <summary>
        /// Inputs at 0 and 24.5 give a Voltage of 24.5 and turn the unit on. A single input at
        /// exactly 23 keeps it off, because the test is strictly greater. AmpDraw is set to 2
        /// whenever the unit is powered.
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
                // Only font6 is checked, so all twelve fonts load together on the first Update.
                // Every instance shares them because the fields are static.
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
                lcd = rc.GetFont("LCD-BOLD.TTF", 18);
            }

            ref State state = ref states[(int)handle];

            // Find Power and Start Boot
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            CheckPowerStatus(ref state);
            // Publishing IsOn after the check lets other readers of the on entry see this frame's
            // power state, even when the early return follows.
            StateManager.SetValue(state.IsOnState, state.IsOn);

            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            // No update black out
            rc.DrawRectangle(0, 0, width, height, new Color(41, 28, 37), Color.Transparent, 1f, 0, 0, 0, 0);

            var textColor = new Color(0xFF, 0xEF, 0xC8);

            rc.DrawString("ATC L", 2, 1, width, height, font16, textColor, TextFormatFlags.Center | TextFormatFlags.Top);

            // Translation is pushed before scale, so the text origin lands at 35, 26 and the
            // glyphs grow by a factor of 1.65 from there.
            rc.PushTranslation(35, 26);
            rc.PushScale(1.65f);
            rc.DrawString("1200", 0, 0, lcd, textColor);

            // The two Pops undo the scale and then the translation, restoring the transform that
            // was in place before the pushes for later drawing on this context.
            rc.Pop();
            rc.Pop();
        }
    }
}
