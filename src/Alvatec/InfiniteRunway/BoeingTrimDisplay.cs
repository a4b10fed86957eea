/*
 * Drives a trim indicator that has a boot sequence and two layouts. Update handles power as the
 * other instruments do, loads fonts and the elevator trim handle once, and adds each frame's
 * elapsed seconds to BootTime while powered. Render relies on Update having run first to load the
 * fonts. When unpowered it draws nothing; otherwise it shows only the background for the first 2
 * seconds, a LOADING message until 15 seconds, then a trim scale. An area taller than it is wide
 * gets the vertical view, driven by the shared elevator trim value; otherwise the horizontal
 * rudder view is drawn with a fixed pointer.
 */
using System;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public static class BoeingTrimDisplay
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

        enum Status
        {
            Off,
            Booting,
            On
        }

        static StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Indexed by the handle cast to int, so handles run from 0 to 2047. Each instance keeps
        /// its own power and boot fields here.
        /// </summary>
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
        /// One handle shared by every instance. It starts Invalid, is resolved on the first Update,
        /// and is reset when any instance is destroyed.
        /// </summary>
        static StateHandle elevatorTrimState = StateHandle.Invalid;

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

        /// <summary>
        /// Treats anything over 23 on the highest input as power. Going from off to on resets
        /// BootTime to 0, so the boot sequence replays after each power loss. A stored true booted
        /// flag pins BootTime at float.MaxValue, so Render goes straight to the scale.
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
            // state aliases the stored slot, so the flag reads, CheckPowerStatus and the boot
            // timer below change the instance in place.
            ref State state = ref states[(int)handle];

            // Find Power and Start Boot
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);
            CheckPowerStatus(ref state);
            // IsOn is published before the early return, so the on entry reflects power even on
            // frames that draw nothing.
            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Check for fonts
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

            // The lookup repeats each frame while it yields Invalid and stops once a valid handle
            // is held.
            if (elevatorTrimState == StateHandle.Invalid)
            {
                elevatorTrimState = StateManager.GetHandle("aircraft/0/axes/elevator_trim");
            }

            // Losing power clears and publishes the booted flag and leaves BootTime at 0. Past
            // this check, each powered frame adds its elapsed seconds, so the timer restarts from
            // zero when power returns.
            if (!states[(int)handle].IsOn)
            {
                state.IsBooted = false;
                state.BootTime = 0;
                StateManager.SetValue(state.IsBootedState, state.IsBooted);
                return;
            }

            // Update boot timer
            state.BootTime += gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Only draws: it reads the BootTime and IsOn left by Update and changes no state.
        /// </summary>
        public static void Render(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {
            ref State state = ref states[(int)handle];

            var bg = Color.Black;
            var fg = Color.White;

            if (!states[(int)handle].IsOn)
                return;

            var fullR = new Rectangle(0, 0, width, height);
            rc.FillRectangle(0, 0, width, height, InstrumentUtils.BoeingLCDBackgroundColor, 0);

            var bootTime = state.BootTime;

            // With BootTime at 1.0 only the background shows. At 8.0, LOADING is centred. From
            // 15.0 on, the trim scale replaces it.
            if (bootTime < 15.0)
            {
                if (bootTime > 2.0)
                {
                    rc.DrawString("LOADING", 0, 0, width, height, font8, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
            else
            {
                // A 60 by 240 area picks the vertical view, while a square or wide area picks the
                // horizontal one.
                if (width < height)
                    RenderVerticalView(rc, width, height);
                else
                    RenderHorizontalView(rc, width, height);
            }

        }

        private static void RenderHorizontalView(RenderingContext rc, int width, int height)
        {
            // The bar spans x 8 to 248, while tick positions are laid out over x 12 to 244.
            var trimBar = new Rectangle(8, 46, 240, 24);
            var trimBarTicks = new Rectangle(12, 46, 232, 30);

            {
                rc.DrawRectangle(trimBar.X, trimBar.Y, trimBar.Width, trimBar.Height, new Color(28, 28, 135), Color.Transparent, 0, 0, 0, 0, 0);
                stringBuilder.Clear();
                stringBuilder.Append("L      RUDDER TRIM      R");
                rc.DrawString(stringBuilder, 0, 0, width, trimBar.Y, font12, Color.White, TextFormatFlags.Center | TextFormatFlags.VerticalCenter);

                rc.BeginPath();
                {
                    // Steps from -170 to 170 by 10, giving 35 ticks. Multiples of 50 (-150, -100,
                    // -50, 0, 50, 100, 150) get a 15-pixel tick and the rest get 10, all drawn
                    // upward from 2 pixels above the bar.
                    for (float i = -170; i <= 170; i += 10)
                    {
                        var x = InstrumentUtils.ToControlX(-170, 170, ref trimBarTicks, i);
                        int tickLength = 10;

                        if (i % 50 == 0)
                        {
                            tickLength = 15;
                        }

                        rc.MoveTo(x, trimBar.Top - 2);
                        rc.LineTo(x, trimBar.Top - tickLength);
                    }
                }
                rc.Stroke(Color.White, 2f);

                // labels
                for (float i = -170; i <= 170; i += 10)
                {
                    var x = InstrumentUtils.ToControlX(-170, 170, ref trimBarTicks, i);
                    // The same multiples of 50 get labels showing the absolute value divided by
                    // 10, so -150 and 150 both read 15 and 0 reads 0. Each label sits in a 50 by
                    // 25 box centred on its tick.
                    if (i % 50 == 0)
                    {
                        stringBuilder.Clear();
                        stringBuilder.AppendDecimal((int)Math.Abs(i) / 10, 0);
                        rc.DrawString(stringBuilder, x - 25, trimBar.Top - 35, 50, 25, font10, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    }
                }

                // trim pointer triangle
                var neutralOffset = 0;
                {
                    // The pointer value is fixed at 0 on a -1000 to 1000 range, so it follows no
                    // input in this view. The triangle is 20 pixels wide, with its tip on the
                    // bar's top edge.
                    float trim = (float)neutralOffset;
                    var x = InstrumentUtils.ToControlX(-1000, 1000, ref trimBarTicks, trim);
                    rc.BeginPath();
                    rc.AddTriangle(x - 10, trimBar.Bottom, x, trimBar.Top, x + 10, trimBar.Bottom);
                    rc.Fill(Color.White);
                }


            }
        }

        private static void RenderVerticalView(RenderingContext rc, int width, int height)
        {
            // The bar spans y 30 to 226, while tick positions are laid out over y 35 to 221.
            var trimBar = new Rectangle(16, 30, 24, 196);
            var trimBarTicks = new Rectangle(30, 35, 30, 186);

            {
                rc.DrawRectangle(trimBar.X, trimBar.Y, trimBar.Width, trimBar.Height, new Color(28, 28, 135), Color.Transparent, 0, 0, 0, 0, 0);
                stringBuilder.Clear();
                stringBuilder.Append("NOSE DN");
                rc.DrawString(stringBuilder, 0, 0, width, trimBar.Y, font11, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

                stringBuilder.Clear();
                stringBuilder.Append("NOSE UP");
                rc.DrawString(stringBuilder, 0, trimBar.Bottom, width, height - trimBar.Bottom, font11, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

                // The green band runs between the positions of 4.5 and 10 on a 0 to 15 range, the
                // same span as 45 to 100 on the 0 to 150 tick scale. It sits left of the bar, from
                // x 7 to 1 pixel short of the bar's left edge at 16.
                var neutralOffsetDown = InstrumentUtils.ToControlYDown(0, 15, ref trimBarTicks, 4.5);
                var neutralOffsetUp = InstrumentUtils.ToControlYDown(0, 15, ref trimBarTicks, 10);
                var neutralRect = new Rectangle(7, (int)neutralOffsetDown, trimBar.X - 8, (int)(neutralOffsetUp - neutralOffsetDown));
                rc.DrawRectangle(neutralRect.X, neutralRect.Y, neutralRect.Width, neutralRect.Height, Color.LightGreen, Color.Transparent, 0, 0, 0, 0, 0);

                rc.BeginPath();
                {
                    // Stepping from 0 to 150 by 5 gives 31 ticks. Multiples of 10 are 11 pixels
                    // long and the others 6, drawn rightward from 2 pixels past the bar.
                    for (float i = 0; i <= 150; i += 5)
                    {
                        var x = InstrumentUtils.ToControlYDown(0, 150, ref trimBarTicks, i);
                        int tickLength = 6;

                        if (i % 10 == 0)
                        {
                            tickLength = 11;
                        }

                        rc.MoveTo(trimBar.Right + 2, x);
                        rc.LineTo(trimBar.Right + tickLength, x);
                    }
                }
                rc.Stroke(Color.White, 2f);

                // labels
                for (float i = 0; i <= 150; i += 5)
                {
                    var x = InstrumentUtils.ToControlYDown(0, 150, ref trimBarTicks, i);
                    // Labels fall on multiples of 20 and show the value divided by 10, giving 0,
                    // 2, 4 up to 14. 150 gets no label because it is not a multiple of 20.
                    if (i % 20 == 0)
                    {
                        stringBuilder.Clear();
                        stringBuilder.AppendDecimal((int)i / 10, 0);
                        rc.DrawString(stringBuilder, trimBar.Right + 15, x - 8, font10, Color.White);
                    }
                }
                rc.Stroke(Color.White, 2f);


                // trim pointer triangle
                {
                    // Trim stays 0 while the handle is Invalid. Otherwise the stored elevator trim
                    // value is read and placed on a -1000 to 1000 range.
                    float trim = 0.0f;
                    if (elevatorTrimState != StateHandle.Invalid)
                        StateManager.GetValue(elevatorTrimState, out trim);
                    var y = InstrumentUtils.ToControlYDown(-1000, 1000, ref trimBarTicks, trim);
                    rc.BeginPath();
                    // Two triangles meeting on the bar's centre line form a diamond 16 pixels
                    // tall, spanning the bar's width less 1 pixel on each side.
                    rc.AddTriangle(trimBar.X + 1, y, trimBar.Center.X, y - 8, trimBar.Center.X, y + 8);
                    rc.AddTriangle(trimBar.Center.X, y - 8, trimBar.Right - 1, y, trimBar.Center.X, y + 8);
                    rc.Fill(Color.White);
                }
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            // Clearing the shared handle makes the next Update of any instance look it up again.
            elevatorTrimState = StateHandle.Invalid;
        }
    }
}
