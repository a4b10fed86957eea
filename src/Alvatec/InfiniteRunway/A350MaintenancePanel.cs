/*
 * Runs a block-breaking game on a powered panel display, keyed per instrument handle. Create
 * registers the panel's on and booted flags and resolves the voltage and current handles of its
 * inputs. Each Update reads those flags back, runs the power check and writes IsOn out again. It
 * then lazily resolves the altitude handle and the fonts, clears the screen and stops there when
 * unpowered. Below 41900 altitude it shows a message; otherwise it advances one frame of ball, bar
 * and block play. The game fields are static, so every panel instance shares one game.
 */
using System;
using System.Text;
using System.Diagnostics;

using Microsoft.Xna.Framework;

using Alvatec.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    using Inputs;


    public static class A350MaintenancePanel
    {
        /// <summary>
        /// Per-instrument record, held by value in the states array and changed in place through
        /// refs. IsOn and IsBooted are mirrored to and from the state registry through the two
        /// StateHandle fields.
        /// </summary>
        private struct State
        {
            public string Name;

            public bool IsOn;
            /// <summary>
            /// BootTime is set to 0 when power comes back and pinned to float.MaxValue once
            /// IsBooted is set; nothing here advances it.
            /// </summary>
            public double BootTime;
            public bool IsBooted;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;

            /// <summary>
            /// Parallel arrays with one entry per input name given to Create, in the same order.
            /// </summary>
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }

            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
        }

        enum Status
        {
            Off = 0,
            Booting,
            On,
        }

        private static StateHandle altitudeState = StateHandle.Invalid;

        /// <summary>
        /// Indexed by (int)handle, so every handle passed to Create and Update must be below 2048.
        /// </summary>
        private static State[] states = new State[2048];

        private static StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// A zero font id means the fonts are not loaded yet; Update checks only fontB6128 and then
        /// loads all six together.
        /// </summary>
        private static int fontB6128;
        private static int fontB61211;
        private static int fontB61212;
        private static int fontB61216;

        private static int fontRenleLix12;
        private static int fontDejaVuSansCondensedBold10;


        /// <summary>
        /// Registers "&lt;name&gt;/on" and "&lt;name&gt;/isbooted" as bool states defaulting to
        /// false. For each input it resolves "&lt;input&gt;/voltage" and "&lt;input&gt;/amp_draw".
        /// An empty inputs array leaves the panel with no sources, so it never powers on.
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
        /// Takes the highest voltage across all inputs, starting from 0, so no inputs or only
        /// negative readings give 0. The panel is on only above 23 volts: inputs of 22 and 28 give
        /// 28 and turn it on, while exactly 23 leaves it off. Losing power clears both IsOn and
        /// IsBooted. Regaining power from off resets BootTime to 0. AmpDraw is set to 2 while
        /// powered and left unchanged when off.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool on = false;

            // Find the max voltage input
            float voltage = 0;

            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                StateManager.GetValue(state.InputVoltageHandle[i], out float inputVoltage);

                voltage = System.Math.Max(inputVoltage, voltage);
            }

            state.Voltage = voltage;

            if(state.Voltage > 23)
            {
                on = true;
            }

            if(!on)
            {
                state.IsOn = false;
                state.IsBooted = false;
            }
            else
            {

                if(!state.IsOn)
                {
                    state.BootTime = 0;
                    state.IsOn = true;
                }

                state.AmpDraw = 2.00f;
            }

            if(state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        /// <summary>
        /// Reads the stored flags into the state before CheckPowerStatus, so the off-to-on test
        /// compares against the last published value. Only IsOn is written back; IsBooted is read
        /// but not written.
        /// </summary>
        public static void Update(InstrumentHandle handle, GameTime gameTime, Alvatec.Framework.RenderingContext rc, int width, int height)
        {
            ref State state = ref states[(int)handle];

            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            // Resolved once and shared by every instance; Destroy resets it so the next Update
            // resolves it again.
            if (altitudeState == StateHandle.Invalid)
            {
                altitudeState = StateManager.GetHandle("aircraft/0/altitude_msl");
            }

            if (fontB6128 == 0)
            {
                fontB6128 = rc.GetFont("B612-Regular", 8);
                fontB61211 = rc.GetFont("B612-Regular", 11);
                fontB61212 = rc.GetFont("B612-Regular", 12);
                fontB61216 = rc.GetFont("B612-Regular", 16);

                fontRenleLix12 = rc.GetFont("RenleLix", 12);
                fontDejaVuSansCondensedBold10 = rc.GetFont("DejaVuSansCondensed-Bold", 10);
            }

            Color background = Color.Black;
            Color foreground = Color.White;

            {
                // The background is cleared before the power test, so an unpowered panel shows
                // plain black.
                Rectangle area = new Rectangle(0, 0, width, height);
                rc.DrawRectangle(area, background, Color.Transparent, 1);
            }

            if (!states[(int)handle].IsOn)
            {
                return;
            }

            float altitude = 0;

            if (altitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(altitudeState, out altitude);
            }
            
            // If the altitude handle is invalid, altitude stays 0, so the not-available message is
            // shown.
            if(altitude < 41900f)
            {
                rc.DrawString("MAINTENANCE PANEL NOT AVAIL\nA350XWB", 0, 0, width, height, fontB61211, Color.Orange, TextFormatFlags.VerticalAlign | TextFormatFlags.HorizontalAlign);
                return;
            }

            // A null grid means no game is running, either at first or after the ball fell past
            // the bottom. The grid becomes 10 by 5, with 255 marking an intact block and 0 a
            // cleared one, replacing the field defaults.
            if(items == null)
            { 
                itemsX = 10;
                itemsY = 5;
                items = new int[itemsX * itemsY];

                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = 255;
                }

                // The bar starts centred. The ball starts 50 px above the bottom, moving up and
                // right at 100 px/s on each axis.
                barPosition = (width/2);

                ballPosition = new Vector2(width / 2, height - 50);
                ballVelocity = new Vector2(100, -100);

                watch = Stopwatch.StartNew();
            }

            // Candidate position after this frame's elapsed time. All collision tests use this
            // position.
            var newBallPosition = ballPosition + ballVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            float ballSize = 20;

            // A 20 by 20 square centred on the candidate position, matching the drawn circle of
            // radius 10.
            var ballBounds = new Rectangle((int)newBallPosition.X - (int)ballSize / 2, 
                (int)newBallPosition.Y - (int)ballSize / 2, 
                (int)ballSize, (int)ballSize);

            bool removeBallPosition = false;

            Color pinkColor = new Color(245, 169, 184);
            Color blueColor = new Color(91, 206, 250);

            bool foundSpace = false;

            for (int j = 0; j < itemsY; j++)
            {
                for (int i = 0; i < itemsX; i++)
                {
                    int itemIndex = j * itemsX + i;
                    int item = items[itemIndex];

                    float innerMargin = 5;

                    // Column x offset, for example width 400 and column 3 give 120. Each block is
                    // then (offset+5, j*30+5) with width 400/10-5=35 and height 20.
                    float offset = (int)((float)i * (float)width) / itemsX;

                    rc.BeginPath();

                    var itemsBounds = new Rectangle((int)offset + (int)innerMargin, (j * 30) + (int)innerMargin, width / itemsX - (int)innerMargin, 25 - (int)innerMargin);

                    rc.AddRectangle(itemsBounds.X, itemsBounds.Y, itemsBounds.Width, itemsBounds.Height);

                    Color fillColor = Color.LightGreen;

                    // A hit block is set to 0 before the fill test below, so it is not filled this
                    // frame. Several blocks hit in one frame still set a single flag, so the
                    // vertical speed flips once.
                    if(ballBounds.Intersects(itemsBounds) && item == 255)
                    {
                        removeBallPosition = true;

                        fillColor = Color.Red;

                        items[itemIndex] = 0;
                    }

                    if(items[itemIndex] == 255)
                    {
                        foundSpace = true;

                        // Rows 0 and 4 are blue, rows 1 and 3 pink, and row 2 white.
                        if(j == 0 || j == 4)
                        {
                            fillColor = blueColor;
                        }
                        else if( j == 1 || j == 3)
                        {
                            fillColor = pinkColor;
                        }
                        else
                        {
                            fillColor = Color.White;
                        }

                        rc.Fill(fillColor);
                    }

                    rc.ClosePath(false);
                }
            }


            // With no intact block left, the stopwatch stops and the message is drawn every frame
            // while the ball keeps moving.
            if (!foundSpace)
            {
                watch.Stop();

                rc.DrawString($"CONGRATULATIONS!\nCompleted in {watch.Elapsed.TotalSeconds:#0.0} seconds", 0, 0, width, height, fontB61211, Color.White, TextFormatFlags.VerticalAlign | TextFormatFlags.HorizontalAlign);
            }

            // A side wall flips X and recomputes the candidate from the old position, so the ball
            // steps back inward instead of past the edge.
            if (ballBounds.X < 0 || ballBounds.X + ballSize > width)
            {
                ballVelocity.X *= -1;
                newBallPosition = ballPosition + ballVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // A top wall or block hit flips Y the same way; the non-short-circuit | evaluates both
            // sides, which has no side effect here.
            if(ballBounds.Y < 0 | removeBallPosition)
            {
                ballVelocity.Y *= -1;
                newBallPosition = ballPosition + ballVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // Falling past the bottom only nulls the grid; the next Update starts a new game and
            // restarts the stopwatch.
            if(ballBounds.Y + ballSize > height)
            {
                items = null;
            }

            float barSize = 50;

            // The bar moves 400 px/s per unit of device roll, with positive roll moving it left.
            // It is then clamped so it stays fully on screen: width 400 allows centres from 25 to
            // 375.
            barPosition = (int)(barPosition - gameTime.ElapsedGameTime.TotalSeconds * 400 * MotionHelper.Motion.AttitudeData.Roll);
            barPosition = Math.Max((int)barSize / 2, Math.Min(width - (int)barSize / 2, barPosition));

            Rectangle barBounds = new Rectangle((int)barPosition - (int)barSize / 2, height - 20, (int)barSize, 10);

            // Overlap is tested with the new ball bounds, but the offset uses the old ball
            // position. A ball 10 px right of the bar centre gives 10/25*1.5=0.6, so X becomes 60
            // px/s, with ±150 at the bar ends. These velocity changes take effect next frame,
            // since the candidate is not recomputed.
            if (barBounds.Intersects(ballBounds))
            {

                float diff = (ballPosition.X - barPosition) / (barSize / 2);
                diff *= 1.5f;

                ballVelocity.Y = -Math.Abs(ballVelocity.Y);
                ballVelocity.X = diff * 100;
            }

            rc.FillCircle(newBallPosition.X, newBallPosition.Y, 10, Color.White);

            // Commits the candidate position only after all bounces have been applied.
            ballPosition = newBallPosition;

            rc.DrawRectangle(barBounds, Color.White, Color.Gray, 1, 3);
        }

        private static Vector2 ballPosition;
        private static Vector2 ballVelocity = new Vector2(0.01f, 0.01f);

        /// <summary>
        /// These defaults are replaced with 10 and 5 whenever a game starts.
        /// </summary>
        static int itemsX = 16;
        static int itemsY = 5;
        static int[] items = null;
        static int barPosition = 0;

        private static Stopwatch watch;

        /// <summary>
        /// Only the shared altitude handle is reset; the game fields and registered states are left
        /// as they are.
        /// </summary>
        public static void Destroy(InstrumentHandle handle)
        {
            altitudeState = StateHandle.Invalid;
        }
    }
}
