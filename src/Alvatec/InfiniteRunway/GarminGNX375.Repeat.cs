/*
 * Draws a navigation display instrument. DrawMap reads a display mode from a state handle that is
 * resolved on first use. In DisplayModePFD it draws a bottom baseline and two line pairs turned by
 * the magnetic deviation. In DisplayModeMFD it draws a bordered map, a compass from RenderCompass,
 * traffic on page 4 and two ring sprites, while the side bars show the shared error sprite. State
 * records are passed by ref, so draw helpers can change them, while fonts, colours, the builder
 * and the state handles are static and shared by every instance.
 */
using Alvatec.Audio;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class GarminGNX375
    {
        private enum Status
        {
            Off,
            Booting,
            On,
        }

        private enum NavigationFieldType
        {
            Name,
            Bearing,
            Distance,
            ETE,
            GS,
            TRK,
            XTRK,
        }

        /// <summary>
        /// Passed by ref to the draw helpers, so writes to its fields persist in the caller's
        /// record.
        /// </summary>
        private struct State
        {
            public string Name;
            public bool IsOn;
            public bool IsBooted;
            public double BootTime;
            public long LastFPLUpdateTime;
            /// <summary>
            /// DrawMap compares it with 70 to pick a traffic range of 68 or 138.
            /// </summary>
            public int Range;

            public StateHandle[] InputVoltageHandle;
            public StateHandle[] InputAmpDrawHandle;
            public NavSource[] BearingPointers;
            public float AmpDraw;
            public float Voltage;

            public bool ShowEnginePanel;

            /// <summary>
            /// Empty until DrawMap reads it from MFDPathState; MFDHandle is resolved from it at the
            /// same time.
            /// </summary>
            public string MFDPath;
            public StateHandle MFDHandle;

            /// <summary>
            /// Copied from MFDHandle on each DrawMap call and compared with DisplayModePFD and
            /// DisplayModeMFD.
            /// </summary>
            public int Mode;
            public NavSource NavSource;
            public int NavIndex;

            public StateHandle IsOnState;
            public StateHandle IsBootedState;
            public StateHandle MapRangeState;
            public StateHandle MFDPathState;
            public StateHandle DisplayModeState;
            public StateHandle BootTimeState;

            /// <summary>
            /// Converted with AngleUtils.ToCompass into degrees, which rotate the PFD lines and the
            /// compass.
            /// </summary>
            internal float MagneticDeviation;
            /// <summary>
            /// Its value 4 turns on the traffic overlay in the MFD layout.
            /// </summary>
            public StateHandle Page;
        }

        private static StateHandle courseState;

        private static StateHandle headingState;
        private static StateHandle latitudeState;
        private static StateHandle longitudeState;
        private static StateHandle magneticDeviationState;
        private static StateHandle groundspeedState;
        
        private static StateHandle gpsDistanceToNextState;
        private static StateHandle gpsDesiredTrackState;
        private static StateHandle gpsCrossTrackDistanceState;
        private static StateHandle gpsNameState;
        private static StateHandle gpsBearingState;
        private static StateHandle gpsLatitudeState;
        private static StateHandle gpsLongitudeState;
        private static StateHandle gpsAltitudeState;
        private static StateHandle gpsETEToNextState;

        private static StateHandle[] navNameState;
        private static StateHandle[] navBearingState;
        private static StateHandle[] navGlideslopeAngleState;
        private static StateHandle[] navLocalizerAngleState;
        private static StateHandle[] navCourseState;
        private static StateHandle[] navLatitudeState;
        private static StateHandle[] navLongitudeState;
        private static StateHandle[] navAltitudeState;
        private static StateHandle[] navDistanceState;
        private static StateHandle[] bearingDifferenceState;

        private static StateHandle[] navBearingToState;
        private static StateHandle[] navTunedState;
        private static StateHandle[] navHasLocalizerState;
        private static StateHandle[] navHasGlideSlopeState;
        private static StateHandle[] navFrequencyState;

        private static StateHandle selectedNavSource;

        
        private static StateHandle flightplanUpdateTimeState;
        private static StateHandle flightPlanRouteState;
        private static StateHandle flightPlanCoordinates;
        private static StateHandle flightPlanNextWptNameState;
        private static StateHandle flightPlanNextWptIndexState;

        private static double[] fplLatitudes;
        private static double[] fplLongitudes;
        private static string[] fplNames;

        private static StateHandle windVelocityState;
        private static StateHandle windDirectionState;

        private static StateHandle mainBusVoltageState;
        private static StateHandle essentialBusVoltageState;

        // MFD views
        private const int DisplayModePFD = 0;
        /// <summary>
        /// DrawMap's switch compares these with State.Mode; any other mode draws nothing.
        /// </summary>
        private const int DisplayModeMFD = 1;

        private static GarminMap garminMap;

        private static State[] states;

        private static Texture2D logo;

        /// <summary>
        /// Shared by all instances; RenderCompass draws whatever it holds on entry as its first
        /// label.
        /// </summary>
        private static StringBuilder stringBuilder;

        /// <summary>
        /// Integer font identifiers handed to the text and traffic draw calls.
        /// </summary>
        private static int fontDejaVuSansCondensedBold6;
        private static int fontDejaVuSansCondensedBold7;
        private static int fontDejaVuSansCondensedBold8;
        private static int fontDejaVuSansCondensedBold10;
        private static int fontDejaVuSansCondensedBold11;
        private static int fontDejaVuSansCondensedBold12;
        private static int fontDejaVuSansCondensedBold13;
        private static int fontDejaVuSansCondensedBold14;
        private static int fontDejaVuSansCondensedBold16;
        private static int fontDejaVuSansCondensedBold18;
        private static int fontDejaVuSansCondensedBold22;
        private static int fontRenleLix14;
        private static int fontRenleLix28;
        private static int fontRenleLix34;

        /// <summary>
        /// Fill and outline colours for the compass lines and labels.
        /// </summary>
        private static Color buttonFillColor;
        private static Color buttonStrokeColor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Destroy(InstrumentHandle handle)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Create(InstrumentHandle handle, string name, string[] inputs)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Update(InstrumentHandle handle, GameTime gameTime, RenderingContext rc, int width, int height)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckPowerStatus(ref State state)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void EndUpdate(InstrumentHandle handle, GameTime gameTime)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawMainScreen(ref State state, RenderingContext rc, GameTime gameTime, int width, int height, InstrumentHandle handle)
        {

        }

        /// <summary>
        /// Fills the given bounds with the shared error sprite.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawLeftBar(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            InstrumentUtils.DrawGarminError(rc, ref bounds);
        }

        /// <summary>
        /// Draws the error sprite like the other bars, then zeroes TrackMarkerAngle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawRightBar(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            InstrumentUtils.DrawGarminError(rc, ref bounds);

            state.NavSource.TrackMarkerAngle = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawBottomLeftBar(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            InstrumentUtils.DrawGarminError(rc, ref bounds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawBottomRightBar(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds)
        {
            InstrumentUtils.DrawGarminError(rc, ref bounds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawMap(ref State state, RenderingContext rc, GameTime gameTime, ref Rectangle bounds, InstrumentHandle handle)
        {
            // The display path is looked up lazily; while the state is empty, the error sprite is
            // drawn and the lookup repeats on the next call.
            if (String.IsNullOrEmpty(state.MFDPath))
            {
                state.MFDPath = state.MFDPathState.GetValue<string>();

                if (String.IsNullOrEmpty(state.MFDPath))
                {
                    InstrumentUtils.DrawGarminError(rc, ref bounds);
                    return;
                }
                else
                {
                    // The mode handle name is the path plus -CAP or -FO, chosen by zone side, plus
                    // .DisplayMode; example: path X on the captain side gives X-CAP.DisplayMode.
                    state.MFDHandle = StateManager.GetState(state.MFDPath + (handle.Side == ZoneSide.Captain ? "-CAP" : "-FO") + ".DisplayMode");
                }
            }

            // Read on every call, so a mode change takes effect at once.
            state.Mode = state.MFDHandle.GetValue<int>();

            switch (state.Mode)
            {
                case DisplayModePFD:
                {
                    // The PFD layout also zeroes TrackMarkerAngle.
                    state.NavSource.TrackMarkerAngle = 0;

                    const float DegToRad = (float)Math.PI / 180;
                    // Degrees, converted with DegToRad below.
                    var rotAngle = AngleUtils.ToCompass(state.MagneticDeviation);
                    
                    // The pivot is the horizontal centre, 12 above the bottom. Each origin shares
                    // the pivot's Y, so the rotation yields a point at the same distance turned by
                    // rotAngle, with Y subtracted because screen Y grows downward. Example: at 0
                    // the left point stays at (Left - 12, pivot Y); at 90 it moves width/2 + 12
                    // below the pivot and the right point the same distance above.
                    var centerX = bounds.Left + bounds.Width / 2.0f;
                    var centerY = bounds.Top + bounds.Height - 12;

                    var leftOriginX = (float)(bounds.Left - 12);
                    var leftOriginY = (float)(bounds.Top + bounds.Height - 12);
                    var leftX = centerX + (leftOriginX - centerX) * (float)(Math.Cos(rotAngle * DegToRad)) - (leftOriginY - centerY) * (float)(Math.Sin(rotAngle * DegToRad));
                    var leftY = centerY - (leftOriginX - centerX) * (float)(Math.Sin(rotAngle * DegToRad)) - (leftOriginY - centerY) * (float)(Math.Cos(rotAngle * DegToRad));
                    
                    var rightOriginX = (float)(bounds.Left + bounds.Width + 12);
                    var rightOriginY = (float)(bounds.Top + bounds.Height - 12);
                    float rightX = centerX + (rightOriginX - centerX) * (float)(Math.Cos(rotAngle * DegToRad)) - (rightOriginY - centerY) * (float)(Math.Sin(rotAngle * DegToRad));
                    float rightY = centerY - (rightOriginX - centerX) * (float)(Math.Sin(rotAngle * DegToRad)) - (rightOriginY - centerY) * (float)(Math.Cos(rotAngle * DegToRad));

                    // A black baseline runs across 10 pixels above the bottom. Each side then
                    // draws black and white strokes from its bottom corner to its rotated point,
                    // and from there inward to 24 (left) or 25 (right) pixels from the centre.
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 7, SmoothStroke = true, Sharpness = 1f, DepthBias = -0.000025f, Color = Color.Black }, new Vector2(bounds.Left - 10, bounds.Top + bounds.Height - 10), new Vector2(bounds.Left + bounds.Width + 10, bounds.Top + bounds.Height - 10));
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 9, SmoothStroke = true, Sharpness = 1f, DepthBias = -0.000025f, Color = Color.Black }, new Vector2(bounds.Left - 10, bounds.Top + bounds.Height - 10), new Vector2(leftX, leftY));
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 8, SmoothStroke = true, Sharpness = 1f, DepthBias = -0.000025f, Color = Color.Black }, new Vector2(leftX, leftY), new Vector2(bounds.Left + bounds.Width/2 - 24, bounds.Top + bounds.Height - 10));
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 7, SmoothStroke = true, Color = Color.White, DepthBias = -0.000025f, Sharpness = 1f }, new Vector2(bounds.Left - 10, bounds.Top + bounds.Height - 10), new Vector2(leftX, leftY));
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 8, SmoothStroke = true, Color = Color.White, DepthBias = -0.000025f, Sharpness = 1f }, new Vector2(bounds.Left - 9, bounds.Top + bounds.Height - 10), new Vector2(bounds.Left + bounds.Width/2 - 24, bounds.Top + bounds.Height - 10));

                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 7, SmoothStroke = true, Sharpness = 1f, DepthBias = -0.000025f, Color = Color.Black }, new Vector2(bounds.Left + bounds.Width + 10, bounds.Top + bounds.Height - 10), new Vector2(bounds.Left - 10, bounds.Top + bounds.Height - 10));
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 9, SmoothStroke = true, Sharpness = 1f, DepthBias = -0.000025f, Color = Color.Black }, new Vector2(bounds.Left + bounds.Width + 10, bounds.Top + bounds.Height - 10), new Vector2(rightX, rightY));
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 8, SmoothStroke = true, Sharpness = 1f, DepthBias = -0.00025f, Color = Color.Black }, new Vector2(rightX, rightY), new Vector2(bounds.Left + bounds.Width/2 + 25, bounds.Top + bounds.Height - 10));
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 7, SmoothStroke = true, Color = Color.White, DepthBias = -0.000025f, Sharpness = 1f }, new Vector2(bounds.Left + bounds.Width + 10, bounds.Top + bounds.Height - 10), new Vector2(rightX, rightY));
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings() { Width = 8, SmoothStroke = true, Color = Color.White, DepthBias = -0.00025f, Sharpness = 1f }, new Vector2(bounds.Left + bounds.Width + 9, bounds.Top + bounds.Height - 10), new Vector2(bounds.Left + bounds.Width/2 + 25, bounds.Top + bounds.Height - 10));

                    break;
                }

                case DisplayModeMFD:
                {
                    // The border sprite extends 19 pixels past each side and 12 above and below.
                    var spriteBounds = new Rectangle(bounds.X - 19, bounds.Y - 12, bounds.Width + 38, bounds.Height + 24);

                    DrawMapCorners(ref state, rc, ref spriteBounds);

                    float heading = state.NavSource.Course;

                    // The compass strip is inset width/16 on each side, is width/8 high, and is
                    // centred at 81% of the height; example: 512 by 512 gives (X + 32, Y + 398,
                    // 448, 64). Its height passes 500 only for bounds at least 4016 wide, so
                    // RenderCompass normally takes its short branches.
                    int compassBoundsXOffset = bounds.Width / 16;
                    int compassBoundsYOffset = (int)(bounds.Height * 0.81);
                    var compassBounds = new Rectangle(bounds.X + compassBoundsXOffset, bounds.Y + compassBoundsYOffset - compassBoundsXOffset / 2, bounds.Width - 2 * compassBoundsXOffset, 2 * compassBoundsXOffset);

                    RenderCompass(ref state, rc, ref compassBounds, heading, stringBuilder);

                    // Page 4 adds traffic around the map centre, 16 pixels lower, with radius 230;
                    // a Range under 70 selects 68 as the maximum range, otherwise 138.
                    if(state.Page.GetValue<int>() == 4)
                    {
                        if(state.Range < 70)
                            InstrumentUtils.DrawTraffic(rc, 230, state.NavSource.Altitude, state.NavSource.Course, state.NavSource.Latitude, state.NavSource.Longitude, (int)(bounds.X + bounds.Width/2), (int)(bounds.Y + bounds.Height/2) + 16, 68, fontDejaVuSansCondensedBold16);
                        else
                            InstrumentUtils.DrawTraffic(rc, 230, state.NavSource.Altitude, state.NavSource.Course, state.NavSource.Latitude, state.NavSource.Longitude, (int)(bounds.X + bounds.Width/2), (int)(bounds.Y + bounds.Height/2) + 16, 138, fontDejaVuSansCondensedBold16);
                    }

                    // Both ring sprites are drawn at 0.12 scale: the first at (Right - 77, Bottom
                    // - 112), the second at (X + 0.06 * width + 250, Bottom - 218).
                    var extraInfoBounds = new Rectangle(bounds.X + bounds.Width - 104, bounds.Y + bounds.Height - 62, 74, 50);

                    rc.SpriteBatch.Draw(AssetManager.GetTexture2D("Alvatec.InfiniteRunway.Resources.System.CDU D-Pad Rings"), new Vector2(extraInfoBounds.X + 27, extraInfoBounds.Y - extraInfoBounds.Height*1), null, Color.White, 0, Vector2.Zero, 0.12f, SpriteEffects.None, 0.000f);

                    var extraInfoBounds2 = new Rectangle((int)(bounds.X + bounds.Width*0.06f), bounds.Y + bounds.Height - 168, 200, 50);

                    rc.SpriteBatch.Draw(AssetManager.GetTexture2D("Alvatec.InfiniteRunway.Resources.System.CDU D-Pad Rings"), new Vector2(extraInfoBounds2.X + 250, extraInfoBounds2.Y - extraInfoBounds2.Height*1), null, Color.White, 0, Vector2.Zero, 0.12f, SpriteEffects.None, 0.000f);

                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawMapCorners(ref State state, RenderingContext rc, ref Rectangle bounds)
        {
            // Stretches the border sprite over the bounds; a white tint keeps its own colours.
            rc.SpriteBatch.Draw(AssetManager.GetTexture2D("Cockpit Analog Gauges.FA-WX-map+borders"), bounds, Color.White);
        }

        /// <summary>
        /// Draws the compass lines and labels around the centre of drawBounds, rotated by the
        /// magnetic deviation. Cardinal letters and bearing numbers are written to the shared
        /// builder, which this method clears before each label.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderCompass(ref State state, RenderingContext rc, ref Rectangle drawBounds, float heading, StringBuilder stringBuilder)
        {
            var strokewidth = 4;

            // Degrees; every angle below is built from it.
            var variationDirection = AngleUtils.ToCompass(state.MagneticDeviation);

            const float DegToRad = (float)Math.PI / 180;
            // The long diagonal passes through the strip centre at variationDirection - 45 degrees
            // and reaches 440 pixels past each side edge; the builder's entry text is drawn 460
            // pixels out at its right end.
            var tailOffX = (float)Math.Cos((variationDirection - 45) * DegToRad);
            var tailOffY = (float)Math.Sin((variationDirection - 45) * DegToRad);
            rc.PrimitiveBatch.DrawLine(new PrimitiveSettings { Color = buttonFillColor, Shadow = true, SmoothStroke = true, Width = strokewidth}, new Vector2(drawBounds.Right + 440*tailOffX, drawBounds.Y + drawBounds.Height/2 + 440*tailOffY), new Vector2(drawBounds.X - 440*tailOffX, drawBounds.Y + drawBounds.Height/2 - 440*tailOffY));

            InstrumentUtils.DrawOutlinedText(rc, stringBuilder, fontDejaVuSansCondensedBold7, buttonFillColor, buttonStrokeColor, new Vector2(drawBounds.Right + 460*tailOffX, drawBounds.Y + drawBounds.Height/2 + 460*tailOffY + 4), TextAlignment.Center);

            // Degrees per radian, about 57.3, so dividing degrees by it gives radians.
            const float maxBrgtInc = 360 / (2 * (float)Math.PI);
            // The integer division gives 72, so each pass steps a fifth of a turn and the same
            // five angles repeat over the 28 passes from 4 to 31.
            const float inc = 360/5;

            for (int i = 4; i < 32; i++)
            {
                // Example: variationDirection 0 gives 288, 0, 72, 144, 216 repeating, so N is the
                // only letter and the only angle that is a multiple of 30.
                int cardinal = (int)(variationDirection + i * inc + 360) % 360;
                stringBuilder.Clear();

                // Only the four exact cardinal angles get letters. On bounds over 500 high any
                // other angle is skipped entirely, with no label or mark; on shorter bounds it is
                // written as a number.
                if (cardinal == 0)
                {
                    stringBuilder.Append("N");
                }
                else if (cardinal == 90)
                {
                    stringBuilder.Append("E");
                }
                else if (cardinal == 180)
                {
                    stringBuilder.Append("S");
                }
                else if (cardinal == 270)
                {
                    stringBuilder.Append("W");
                }
                else if(drawBounds.Height > 500 || cardinal % 36 + 72 == 0)
                    continue;
                else
                    rc.StringBuilderPool.BuildNumber(stringBuilder, cardinal);
                // Angle 0 points right, and because screen Y grows downward, larger angles turn
                // clockwise; marks start 200 pixels from the centre.
                float brgtRad = cardinal / maxBrgtInc;

                float x1 = drawBounds.X + drawBounds.Width / 2 + (float)(200*Math.Cos(brgtRad - 0.0002f));
                float y1 =  drawBounds.Y + drawBounds.Height / 2 + (float)(200*Math.Sin(brgtRad - 0.0002f));

                // Inside this branch the % 30 test always holds, so the font reduces to size 14 on
                // tall bounds and 11 otherwise; labels sit 220 pixels out, and 330 sits 2 pixels
                // higher than the rest.
                if(cardinal % 30 == 0)
                {
                    float x = drawBounds.X + drawBounds.Width / 2 + (float)(220*Math.Cos(brgtRad - 0.0002f));
                    float y =  drawBounds.Y + drawBounds.Height / 2 + (float)(220*Math.Sin(brgtRad - 0.0002f));
                    if(cardinal != 330)
                        InstrumentUtils.DrawOutlinedText(rc, stringBuilder, drawBounds.Height > 500 || !(cardinal % 30 == 0) ? fontDejaVuSansCondensedBold14 : fontDejaVuSansCondensedBold11, buttonFillColor, buttonStrokeColor, new Vector2(x, y + 5), TextAlignment.Center);
                    else
                        InstrumentUtils.DrawOutlinedText(rc, stringBuilder, drawBounds.Height > 500 || !(cardinal % 30 == 0) ? fontDejaVuSansCondensedBold14 : fontDejaVuSansCondensedBold11, buttonFillColor, buttonStrokeColor, new Vector2(x, y + 3), TextAlignment.Center);
                }

                // Each mark is 40 pixels long and leans 72 degrees off the radial direction; the
                // last pass, i = 31, draws none.
                if(i < 31)
                    rc.PrimitiveBatch.DrawLine(new PrimitiveSettings { Color = buttonFillColor, Shadow = true, SmoothStroke = true, Width = strokewidth}, new Vector2(x1, y1), new Vector2((float)(x1 + 40*Math.Cos(brgtRad + 72 / maxBrgtInc)), (float)(y1 + 40*Math.Sin(brgtRad + 72 / maxBrgtInc))));
                if(drawBounds.Height > 500)
                {
                    if (cardinal % 36 + Math.Round(inc / 2) == 0)
                    {
                        // The half-step angle, 36 degrees past this pass, gets a 30-pixel mark
                        // with the same lean.
                        float brgtRad2 = (int)(variationDirection + (i + 0.5f) * inc + 360) % 360 / maxBrgtInc;

                        float x21 = drawBounds.X + drawBounds.Width / 2 + (float)(200*Math.Cos(brgtRad2));
                        float y21 = drawBounds.Y + drawBounds.Height / 2 + (float)(200*Math.Sin(brgtRad2));

                        rc.PrimitiveBatch.DrawLine(new PrimitiveSettings { Color = buttonFillColor, Shadow = true, SmoothStroke = true, Width = strokewidth}, new Vector2(x21, y21), new Vector2((float)(x21 + 30*Math.Cos(brgtRad2 + 72 / maxBrgtInc)), (float)(y21 + 30*Math.Sin(brgtRad2 + 72 / maxBrgtInc))));
                    }
                }
            }
        }
    }
}
