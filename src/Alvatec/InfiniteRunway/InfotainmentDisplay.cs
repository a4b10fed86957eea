/*
 * Draws an in-flight cabin display for instruments identified by InstrumentHandle. Create
 * registers each instrument's on and booted states and looks up the power-input handles. Update
 * runs each frame: it derives power from the inputs, then paints either a brick game or welcome
 * and destination text. Destroy clears the cached altitude handle. Per-instrument data lives in
 * the static states array indexed by the handle. Fonts, the altitude handle, the text builder and
 * the whole brick game are static and shared by every instance, and Create must run for a handle
 * before its first Update.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Inputs;
using Microsoft.Xna.Framework;
using System;
using System.Diagnostics;
using System.Text;
using static System.Net.Mime.MediaTypeNames;

namespace Alvatec.InfiniteRunway
{
    public static class InfotainmentDisplay
    {
        /// <summary>
        /// Per-instrument record stored by value in states; Update works on it through a ref so
        /// every change lands in the array slot itself.
        /// </summary>
        struct State
        {
            public string Name;
            public bool IsOn;
            public double BootTime;
            public StateHandle[] InputVoltageHandle { get; internal set; }
            public StateHandle[] InputAmpDrawHandle { get; internal set; }
            public float AmpDraw { get; internal set; }
            public float Voltage { get; internal set; }
            public bool IsBooted;
            public StateHandle IsOnState;
            public StateHandle IsBootedState;
        }

        enum Status
        {
            Off,
            Booting,
            On
        }

        /// <summary>
        /// Looked up lazily on the first powered Update and reset by Destroy, so the lookup runs
        /// again after an instrument is destroyed.
        /// </summary>
        static StateHandle altitudeState = StateHandle.Invalid;

        /// <summary>
        /// Indexed by the handle cast to int, so a handle must lie in 0..2047.
        /// </summary>
        static State[] states = new State[2048];
        static StringBuilder stringBuilder = new StringBuilder();

        static int fontB6128;
        static int fontB61211;
        static int fontB61212;
        static int fontB61216;
        static int fontRenleLix12;
        static int fontDejaVuSansCondensedBold10;
        static Guid specialGuid = new Guid("649cf469-a224-4ff0-a5e3-49156b72c399");

        /// <summary>
        /// These fields hold one brick-game session shared by all instruments. A null items array
        /// means no game is running, and the next game frame starts a new one.
        /// </summary>
        static int itemsX = 16;
        static int itemsY = 5;
        static int[] items = null;
        static Vector2 ballPosition = new Vector2();
        static Vector2 ballVelocity = new Vector2(0.01f, 0.01f);
        static int barPosition = 0;
        static Stopwatch watch;

        /// <summary>
        /// Registers "&lt;name&gt;/on" and "&lt;name&gt;/isbooted" as bool states starting false.
        /// For each input name it resolves "&lt;input&gt;/voltage" and "&lt;input&gt;/amp_draw",
        /// keeping the order of inputs. An empty inputs array leaves the display unpowered, since
        /// CheckPowerStatus then sees 0 volts.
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
                var input = inputs[i];
                states[(int)handle].InputVoltageHandle[i] = StateManager.GetHandle(input + "/voltage");
                states[(int)handle].InputAmpDrawHandle[i] = StateManager.GetHandle(input + "/amp_draw");
            }
        }

        /// <summary>
        /// The highest voltage across all inputs wins, so one live source is enough: inputs at 0
        /// and 28 give 28, above the 23 threshold. Without power the display is marked off and not
        /// booted. On a change from off to on, the boot timer restarts at zero.
        /// </summary>
        private static void CheckPowerStatus(ref State state)
        {
            bool hasPower = false;

            //first, check inputs G/E

            float voltage = 0;
            // Throws if Create was not called for this handle, since the handle arrays are then
            // null.
            for (int i = 0; i < state.InputVoltageHandle.Length; i++)
            {
                float inputVoltage;
                StateManager.GetValue(state.InputVoltageHandle[i], out inputVoltage);
                voltage = System.Math.Max(inputVoltage, voltage);
            }

            state.Voltage = voltage;

            // The test is strictly above 23, so exactly 23 volts counts as no power.
            if (state.Voltage > 23f)
            {
                hasPower = true;
            }

            if (!hasPower)
            {
                state.IsOn = false;
                state.IsBooted = false;
                return;
            }

            if (!state.IsOn)
            {
                state.BootTime = 0;
                state.IsOn = true;
            }

            state.AmpDraw = 2;
            if (state.IsBooted)
            {
                state.BootTime = float.MaxValue;
            }
        }

        public static void Update(InstrumentHandle handle, GameTime gameTime,
            RenderingContext rc, int width, int height)
        {
            // A ref into the array, so CheckPowerStatus and the reads below modify the stored
            // state rather than a copy.
            ref State state = ref states[(int)handle];
            // Stored values are read first so the power check starts from what other code may have
            // set; only IsOn is written back afterwards.
            StateManager.GetValue(state.IsOnState, out state.IsOn);
            StateManager.GetValue(state.IsBootedState, out state.IsBooted);

            CheckPowerStatus(ref state);

            StateManager.SetValue(state.IsOnState, state.IsOn);

            if (altitudeState == StateHandle.Invalid)
            {
                altitudeState = StateManager.GetHandle("aircraft/0/altitude_msl");
            }

            // Fonts are loaded once for all instances, with fontB6128 still being zero serving as
            // the not-yet-loaded marker.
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
            Color textColor = Color.White;
            Color progressColor = Color.Blue;
            Color borderColor = Color.LightGray;

            Rectangle bounds = new Rectangle(0, 0, width, height);

            // The background is painted before the power check so an unpowered display shows as a
            // black screen.
            rc.DrawRectangle(bounds, background, Color.Transparent, 1, 0);

            if (!states[(int)handle].IsOn)
            {
                return;
            }

            float altitude = 0;
            if (altitudeState != StateHandle.Invalid)
            {
                StateManager.GetValue(altitudeState, out altitude);
            }

            // The game replaces the normal screen only while altitude is within 100 of 39000 and
            // the landing lights switch is on; a missing aircraft counts as switch off.
            if (Math.Abs(altitude - 39000f) < 100f)
            {
                if (InfiniteRunwayCore.Instance.CurrentAircraft?.State.LandingLightsSwitch ?? false)
                {
                    //game
                    if (items == null)
                    {
                        // Starts a game: a 10 by 5 grid with every brick set to 0xff, meaning
                        // standing, the bar centered, the ball 50 px above the bottom moving up
                        // and right, and the timer restarted.
                        itemsX = 10;
                        itemsY = 5;
                        items = new int[itemsX * itemsY];
                        for (int i = 0; i < items.Length; i++)
                        {
                            items[i] = 0xff;
                        }
                        barPosition = width / 2;
                        ballPosition = new Vector2(width / 2, height - 50);
                        ballVelocity = new Vector2(100.0f, -100.0f);
                        watch = Stopwatch.StartNew();
                    }

                    // Velocity is scaled by frame time, so at 100 px/s and a 0.02 s frame the ball
                    // moves 2 px on each axis.
                    Vector2 newBallPosition = ballPosition + (ballVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    const int ballSize = 20;
                    // Collisions use a square box around the proposed position, not the circle
                    // itself.
                    Rectangle circleBounds = new Rectangle((int)newBallPosition.X - ballSize / 2, (int)newBallPosition.Y - (ballSize / 2), ballSize, ballSize);
                    bool bounce = false;
                    var philadelphiaBlue = new Color(91, 206, 250);
                    var stIgnasiumRed = new Color(245, 169, 184);

                    bool somethingMissing = false;
                    for (int i = 0; i < itemsY; i++)
                    {
                        for (int j = 0; j < itemsX; j++)
                        {
                            int index = (i * itemsX) + j;
                            int value = items[index];
                            // Each column is width/itemsX wide and each row 30 px tall, inset by 5
                            // px. With width 320, column 2 starts at 64, giving a brick at x 69, y
                            // i*30+5, 27 wide and 20 tall.
                            float itemPositionX = (float)(j * width) / itemsX;
                            int cut = 5;
                            rc.BeginPath();

                            Rectangle itemBounds = new Rectangle(((int)itemPositionX) + cut, (i * 30) + cut, width / itemsX - cut, 25 - cut);
                            rc.AddRectangle(itemBounds.X, itemBounds.Y, itemBounds.Width, itemBounds.Height);

                            Color color = Color.LightGreen;
                            // A hit clears the brick and flags a vertical bounce; because
                            // items[index] is now 0, the brick is not filled this frame.
                            if (circleBounds.Intersects(itemBounds) && value == 0xff)
                            {
                                bounce = true;
                                color = Color.Red;
                                items[index] = 0;
                            }

                            // Only standing bricks are filled, colored by row so the grid is
                            // symmetric about the middle row.
                            if (items[index] == 0xff)
                            {
                                somethingMissing = true;
                                if (i == 0 || i == 4)
                                {
                                    color = philadelphiaBlue;
                                }
                                else if (i == 1 || i == 3)
                                {
                                    color = stIgnasiumRed;
                                }
                                else
                                {
                                    color = Color.White;
                                }
                                rc.Fill(color);
                            }

                            rc.ClosePath(false);

                        }
                    }

                    // No standing brick left ends the game: the timer stops and the completion
                    // time is drawn over the field on each later frame.
                    if (!somethingMissing)
                    {
                        watch.Stop();
                        var text = $"CONGRATULATIONS!\nCompleted in {watch.Elapsed.TotalSeconds:#0.0} seconds";
                        rc.DrawString(text, 0, 0, width, height, fontB61211, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                    }

                    // At a side wall the horizontal speed reverses and the step is redone from the
                    // previous position with the new velocity.
                    if (circleBounds.X < 0 || circleBounds.X + ballSize > width)
                    {
                        ballVelocity.X *= -1;
                        newBallPosition = ballPosition + (ballVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    }

                    if (circleBounds.Y < 0 || bounce)
                    {
                        ballVelocity.Y *= -1;
                        newBallPosition = ballPosition + (ballVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    }

                    // Reaching the bottom discards the grid, so the next frame starts a fresh game
                    // and timer.
                    if (circleBounds.Y + ballSize > height)
                    {
                        items = null;
                    }

                    const int barWidth = 50;
                    // Roll steers the bar at 400 px per second per unit of roll, subtracted so
                    // positive roll moves it left. The result is truncated to whole pixels and
                    // clamped so the 50 px bar stays on screen, with its center between 25 and
                    // width - 25.
                    barPosition = (int)(barPosition - gameTime.ElapsedGameTime.TotalSeconds * 400 * MotionHelper.Motion.AttitudeData.Roll);
                    barPosition = Math.Max(barWidth / 2, Math.Min(width - barWidth / 2, barPosition));

                    Rectangle barBounds = new Rectangle(barPosition - barWidth / 2, height - 20, barWidth, 10);
                    if (barBounds.Intersects(circleBounds))
                    {
                        // The rebound direction depends on where the ball meets the bar. A ball 10
                        // px right of center gives 10/25 = 0.4, times 1.5 = 0.6, so horizontal
                        // speed becomes 60; edge hits reach plus or minus 150.
                        float angle = (ballPosition.X - barPosition) / (barWidth / 2.0f);
                        angle *= 1.5f;
                        ballVelocity.Y *= -1;
                        ballVelocity.X = angle * 100;
                    }

                    rc.FillCircle(newBallPosition.X, newBallPosition.Y, ballSize / 2, Color.White);
                    ballPosition = newBallPosition;

                    rc.DrawRectangle(barBounds, Color.White, Color.Gray, 1, 3);
                    // The game frame ends here so the welcome text is not drawn over it.
                    return;
                }
            }

            // The shared builder is cleared and reused each frame to build the welcome text.
            stringBuilder.Clear();
            stringBuilder.Append($"Welcome Aboard\n");

            // An extra greeting line appears only when the user aircraft's current livery matches
            // specialGuid.
            if (UserAircraft.Instance != null && UserAircraft.Instance.CurrentLiveryID == specialGuid)
            {
                stringBuilder.Append($"** Madam Vice President **\n");
            }
            stringBuilder.Append($"Enjoy your Flight\n");
            // The destination name is added only when the whole flight-plan chain is non-null.
            if (InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan != null
                && InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.DestinationWaypoint != null
                && InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.DestinationWaypoint.WaypointInfo != null)
            {
                stringBuilder.Append($" to \n{InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.DestinationWaypoint.WaypointInfo.Name}");
            }
            rc.DrawString(stringBuilder, 0, 0, width, height, fontB61211, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);

            if (InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan != null
                && InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.DestinationWaypoint != null
                && InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.DestinationWaypoint.WaypointInfo != null)
            {
                stringBuilder.Clear();

                TimeSpan ete = TimeSpan.Zero;
                // The estimate is treated as minutes, and values of 10000 or more show as 00:00.
                // Only the hours and minutes components are printed, so 95 minutes shows as 01:35
                // and whole days drop out.
                if (InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.ETEToDestination < 10000)
                {
                    ete = TimeSpan.FromMinutes(InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.ETEToDestination);
                }

                // Nautical miles are converted to kilometres and then truncated, so 10 nm (18.52
                // km) prints as 18Km.
                var distance = FlightSimUtils.ConvertNauticalMilesToMeters(InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.DistanceToDestination) / 1000.0;

                stringBuilder.Append("\nTime to Destination: ");
                StringBuilderExtensionMethods.AppendDecimal(stringBuilder, (long)ete.Hours, 2, false);
                stringBuilder.Append(":");
                StringBuilderExtensionMethods.AppendDecimal(stringBuilder, (long)ete.Minutes, 2, false);

                stringBuilder.Append(" - Distance to Destination: ");
                StringBuilderExtensionMethods.AppendDecimal(stringBuilder, (long)distance, 0, false);
                stringBuilder.Append("Km");

                // This line is drawn left-aligned within the same bounds, so it overlays the
                // centered welcome text.
                rc.DrawString(stringBuilder, 0, 0, width, height, fontB61211, Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            }
        }

        public static void Destroy(InstrumentHandle handle)
        {
            // Only the shared altitude handle is reset; per-instrument states and the game session
            // are kept.
            altitudeState = StateHandle.Invalid;
        }
    }
}
