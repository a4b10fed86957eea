/*
 * Draws parts of an Airbus-style cockpit display: two circular engine gauges and the ECAM memo and
 * status text lists. Both gauge methods first call RenderCircularScale for the colored arcs and
 * ticks. They then draw their own needle, numeric labels and boxed digital readout, each placed by
 * mapping a value to an angle in degrees with ToControlAngle and then to a point on a circle
 * around the instrument center. The memo and status methods test fields of an EcamMemoStates
 * snapshot and stack one text line per active condition through DrawEcamMemoLine. The caller's
 * StringBuilder is a shared scratch buffer, cleared before each piece of text is built.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    public static class AirbusUtils
    {
        /// <summary>
        /// Clamps value into [min, max] and maps it linearly onto the sweep that begins at
        /// startAngle. For example, min 0, max 100, startAngle 135 and angleSpan 270 with value 50
        /// give 135 + 0.5 * 270 = 270, while value 120 is clamped to 100 and gives 405.
        /// Out-of-range values therefore pin at the ends of the scale.
        /// </summary>
        private static float ToControlAngle(float min, float max, float angleSpan, float startAngle, float value)
        {
            value = Math.Max(min, Math.Min(max, value));
            return startAngle + (((value - min) / (max - min)) * angleSpan);
        }

        /// <summary>
        /// Colors, StartValues and EndValues are read at the same index, so Colors and EndValues
        /// must be at least as long as StartValues; each index i is one colored band.
        /// </summary>
        private static void RenderCircularScale(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            float span = info.EndAngle - info.StartAngle;

            for (int i = 0; i < info.StartValues.Length; i++)
            {
                float startValue = info.StartValues[i];
                float endValue = info.EndValues[i];
                Color color = info.Colors[i];

                float startAngle = ToControlAngle(info.MinValue, info.MaxValue, span, info.StartAngle, startValue);
                float endAngle = ToControlAngle(info.MinValue, info.MaxValue, span, info.StartAngle, endValue);

                // Each band is an arc of stroke width 3 on the rim, whose radius is half the
                // instrument width (integer division).
                rc.DrawCircle(instrumentBounds.Center.X, instrumentBounds.Center.Y, instrumentBounds.Width / 2, color, 3, startAngle, endAngle);
            }

            for (int i = 0; i < info.Ticks.Length; i++)
            {
                float tick = info.Ticks[i];

                // A tick takes the color of the first band whose half-open range [start, end)
                // holds it. A tick that no earlier band holds falls through to the last band's
                // color, and with no bands no ticks are drawn.
                for (int j = 0; j < info.StartValues.Length; j++)
                {
                    bool isLast = (j == info.StartValues.Length - 1);

                    if ((tick >= info.StartValues[j] && tick < info.EndValues[j]) || isLast)
                    {
                        float tickAngle = ToControlAngle(info.MinValue, info.MaxValue, span, info.StartAngle, tick);
                        Color color = info.Colors[j];

                        float tickAngleRad = MathHelper.ToRadians(tickAngle);
                        double cos = Math.Cos(tickAngleRad);
                        double sin = Math.Sin(tickAngleRad);

                        // Ticks are radial strokes from 10 pixels inside the rim out to the rim;
                        // sin is added to Y, so angles turn from the +X axis toward +Y of the
                        // drawing space.
                        float x1 = (float)(instrumentBounds.Center.X + (cos * ((instrumentBounds.Width / 2) - 10)));
                        float y1 = (float)(instrumentBounds.Center.Y + (sin * ((instrumentBounds.Width / 2) - 10)));

                        float x2 = (float)(instrumentBounds.Center.X + (cos * (instrumentBounds.Width / 2)));
                        float y2 = (float)(instrumentBounds.Center.Y + (sin * (instrumentBounds.Width / 2)));

                        rc.BeginPath();
                        rc.MoveTo(x1, y1);
                        rc.LineTo(x2, y2);
                        rc.Stroke(color, 3);
                        rc.ClosePath(false);

                        // Stopping at the first match draws each tick exactly once.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a gauge whose needle runs from the center past the rim, with a blue marker, scale
        /// labels and a fixed-point readout boxed below the center; Value, BlueDot and each label
        /// go through ToControlAngle, so out-of-range values pin at the scale ends.
        /// </summary>
        public static void DrawEnginePowerGauge(StringBuilder stringBuilder, RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            float span = info.EndAngle - info.StartAngle;

            RenderCircularScale(rc, gameTime, instrumentBounds, info);

            //  N1 arrow

            {
                // The needle angle is offset by one degree, as are the marker and label angles
                // below; the stroke ends 8 pixels outside the rim so it reaches past the scale
                // arcs.
                float angle = ToControlAngle(info.MinValue, info.MaxValue, span, info.StartAngle, info.Value) - 1;
                float angleRad = MathHelper.ToRadians(angle);
                double cos = Math.Cos(angleRad);
                double sin = Math.Sin(angleRad);

                float x2 = (float)(instrumentBounds.Center.X + (cos * ((instrumentBounds.Width / 2) + 8)));
                float y2 = (float)(instrumentBounds.Center.Y + (sin * ((instrumentBounds.Width / 2) + 8)));

                rc.BeginPath();
                rc.MoveTo(instrumentBounds.Center.X, instrumentBounds.Center.Y);
                rc.LineTo(x2, y2);
                rc.Stroke(InstrumentUtils.GarminGreen, 5);
                rc.ClosePath(false);
            }

            //  Blue dot

            {
                // The BlueDot marker is a small light blue circle 8 pixels beyond the rim, on the
                // radial a needle at that value would take.
                float angle = ToControlAngle(info.MinValue, info.MaxValue, span, info.StartAngle, info.BlueDot) - 1;
                float angleRad = MathHelper.ToRadians(angle);
                double cos = Math.Cos(angleRad);
                double sin = Math.Sin(angleRad);

                float x2 = (float)(instrumentBounds.Center.X + (cos * ((instrumentBounds.Width / 2) + 8)));
                float y2 = (float)(instrumentBounds.Center.Y + (sin * ((instrumentBounds.Width / 2) + 8)));

                rc.DrawCircle(x2, y2, 5, Color.LightBlue, 2, 0, 360);
            }

            //  Values

            {
                for (int i = 0; i < info.Labels.Length; i++)
                {
                    float label = info.Labels[i];

                    float angle = ToControlAngle(info.MinValue, info.MaxValue, span, info.StartAngle, label) - 1;
                    float angleRad = MathHelper.ToRadians(angle);
                    double cos = Math.Cos(angleRad);
                    double sin = Math.Sin(angleRad);

                    // Labels sit 25 pixels inside the rim and are centered on that point by
                    // subtracting half the measured text size.
                    float x2 = (float)(instrumentBounds.Center.X + (cos * ((instrumentBounds.Width / 2) - 25)));
                    float y2 = (float)(instrumentBounds.Center.Y + (sin * ((instrumentBounds.Width / 2) - 25)));

                    stringBuilder.Clear();
                    // The label is cast to long before the integer division, so 100 shows as 10
                    // and 105.7 becomes 105, which also shows as 10.
                    stringBuilder.AppendDecimal((long)label / 10, 0);

                    Vector2 measure = rc.MeasureString(info.smallFont, stringBuilder);

                    rc.DrawString(stringBuilder, (int)(x2 - measure.X / 2), (int)(y2 - measure.Y / 2), info.smallFont, Color.White);
                }
            }

            //  Text

            {
                float angle = ToControlAngle(info.MinValue, info.MaxValue, span, info.StartAngle, info.BlueDot) - 1;
                float angleRad = MathHelper.ToRadians(angle);
                double cos = Math.Cos(angleRad);
                double sin = Math.Sin(angleRad);

                float x2 = (float)(instrumentBounds.Center.X + (cos * ((instrumentBounds.Width / 2) + 8)));
                float y2 = (float)(instrumentBounds.Center.Y + (sin * ((instrumentBounds.Width / 2) + 8)));

                rc.DrawCircle(x2, y2, 5, Color.LightBlue, 2, 0, 360);
            }
            // Only gaugeBounds.Bottom is used below: Center.Y + 8 + 22, so the readout box top
            // lands at Center.Y + 28 after the 2-pixel lift.
            Rectangle gaugeBounds = new Rectangle(instrumentBounds.X, instrumentBounds.Center.Y + 8, instrumentBounds.Width - 3, 22);

            stringBuilder.Clear();
            stringBuilder.AppendFixedPoint(info.Value, info.Precision);

            // The box is 100 by 35 and starts 10 pixels left of center; its gray border is drawn
            // before the text, so the text lies on top.
            Rectangle textBounds = new Rectangle(instrumentBounds.Center.X - 10, gaugeBounds.Bottom - 2, 100, 35);
            rc.DrawRectangle(textBounds, Color.Transparent, Color.Gray, 2, 0);
            rc.DrawString(stringBuilder, (int)textBounds.X, (int)textBounds.Y, textBounds.Width, textBounds.Height, info.largeFont, InstrumentUtils.GarminGreen, TextFormatFlags.Middle | TextFormatFlags.Center);
        }

        /// <summary>
        /// Draws a gauge like DrawEnginePowerGauge, but with a needle segment instead of a full
        /// needle, no blue marker, and an integer readout near the top.
        /// </summary>
        public static void DrawEGTGauge(StringBuilder stringBuilder, RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            float span = info.EndAngle - info.StartAngle;

            RenderCircularScale(rc, gameTime, instrumentBounds, info);

            //  N1 arrow

            {
                float angle = ToControlAngle(info.MinValue, info.MaxValue, span, info.StartAngle, info.Value) - 1;
                float angleRad = MathHelper.ToRadians(angle);
                double cos = Math.Cos(angleRad);
                double sin = Math.Sin(angleRad);

                float x2 = (float)(instrumentBounds.Center.X + (cos * ((instrumentBounds.Width / 2) + 8)));
                float y2 = (float)(instrumentBounds.Center.Y + (sin * ((instrumentBounds.Width / 2) + 8)));

                // The inner end sits at a third of the width plus 8, so the needle covers only the
                // outer part of the dial; with width 120 it runs from radius 48 to 68.
                float x1n = (float)(instrumentBounds.Center.X + (cos * ((instrumentBounds.Width / 3) + 8)));
                float y1n = (float)(instrumentBounds.Center.Y + (sin * ((instrumentBounds.Width / 3) + 8)));

                rc.BeginPath();
                rc.MoveTo(x1n, y1n);
                rc.LineTo(x2, y2);
                rc.Stroke(InstrumentUtils.GarminGreen, 5);
                rc.ClosePath(false);
            }

            //  Values

            {
                for (int i = 0; i < info.Labels.Length; i++)
                {
                    float label = info.Labels[i];

                    float angle = ToControlAngle(info.MinValue, info.MaxValue, span, info.StartAngle, label) - 1;
                    float angleRad = MathHelper.ToRadians(angle);
                    double cos = Math.Cos(angleRad);
                    double sin = Math.Sin(angleRad);

                    float x2 = (float)(instrumentBounds.Center.X + (cos * ((instrumentBounds.Width / 2) - 25)));
                    float y2 = (float)(instrumentBounds.Center.Y + (sin * ((instrumentBounds.Width / 2) - 25)));

                    stringBuilder.Clear();
                    stringBuilder.AppendDecimal((long)label / 10, 0);

                    Vector2 measure = rc.MeasureString(info.smallFont, stringBuilder);

                    rc.DrawString(stringBuilder, (int)(x2 - measure.X / 2), (int)(y2 - measure.Y / 2), info.smallFont, Color.White);
                }
            }

            //  Text

            stringBuilder.Clear();
            // The cast truncates toward zero, so 649.9 reads 649.
            stringBuilder.AppendDecimal((long)info.Value, 0);

            // The box is 80 by 32, centered horizontally and 54 pixels below the instrument top,
            // with the text right-aligned inside it.
            Rectangle textBounds = new Rectangle((instrumentBounds.Center.X - (int)(80 / 2)), instrumentBounds.Top + 54, 80, 32);
            rc.DrawRectangle(textBounds, Color.Transparent, Color.Gray, 2, 0);
            rc.DrawString(stringBuilder, (int)textBounds.X, (int)textBounds.Y, textBounds.Width, textBounds.Height, info.largeFont, InstrumentUtils.GarminGreen, TextFormatFlags.Middle | TextFormatFlags.Right);
        }

        /// <summary>
        /// Snapshot of aircraft flags and values, passed by value to the ECAM methods, which only
        /// read it.
        /// </summary>
        public struct EcamMemoStates
        {
            public SpoilerCommandState SpoilerState;
            public bool IsOnGround;
            public bool IsOnRunway;
            public bool SeatbeltSign;
            public bool NoSmokingSign;
            public bool StrobeLight;
            public bool LandingLight;
            public bool ParkingBrake;

            public float Throttle;

            public float VerticalSpeed;
            public float AirspeedChangeRate;
            public float AltitudeAGL;
        }

        /// <summary>
        /// Each memo whose condition holds takes the next line from the top; memos that do not
        /// apply leave no gap, so the list stays packed.
        /// </summary>
        public static void DrawEcamMemo(RenderingContext rc, StringBuilder stringBuilder, Rectangle bounds, int font, EcamMemoStates states)
        {
            Rectangle lineBounds = bounds;
            // The line height is a sixth of the area, which leaves room for six lines; this method
            // writes at most five.
            lineBounds.Height /= 6;

            // Clearing before each item matters because Append adds to what is already there; a
            // skipped item leaves the buffer empty for the next one.
            stringBuilder.Clear();

            if (states.LandingLight)
            {
                // LDG LT shows while the landing light is on, either on the ground off the runway
                // or airborne with AltitudeAGL of 10000 or more.
                if ((!states.IsOnRunway && states.IsOnGround) || (!states.IsOnGround && states.AltitudeAGL >= 10000.0f))
                {
                    stringBuilder.Append("LDG LT");
                    DrawEcamMemoLine(rc, stringBuilder, ref lineBounds, font, InstrumentUtils.GarminGreen);
                }
            }

            stringBuilder.Clear();

            if (!states.StrobeLight)
            {
                // The strobe-off memo appears only on the runway or in the air; on the ground off
                // the runway it is suppressed.
                if (states.IsOnRunway || !states.IsOnGround)
                {
                    stringBuilder.Append("STROBE LT OFF");
                    DrawEcamMemoLine(rc, stringBuilder, ref lineBounds, font, InstrumentUtils.GarminGreen);
                }
            }

            stringBuilder.Clear();

            //  SPLRS

            if (!states.IsOnGround && states.SpoilerState == SpoilerCommandState.Auto)
            {
                // Airborne with Auto gives GND SPLRS ARMED; any other non-Retracted state,
                // including Auto on the ground, falls through to SPEED BRK below.
                stringBuilder.Append("GND SPLRS ARMED");
                DrawEcamMemoLine(rc, stringBuilder, ref lineBounds, font, InstrumentUtils.GarminGreen);
            }
            else if (states.SpoilerState != SpoilerCommandState.Retracted)
            {
                stringBuilder.Append("SPEED BRK");
                DrawEcamMemoLine(rc, stringBuilder, ref lineBounds, font, InstrumentUtils.GarminGreen);
            }

            stringBuilder.Clear();

            if (states.SeatbeltSign)
            {
                stringBuilder.Append("SEAT BELTS");
                DrawEcamMemoLine(rc, stringBuilder, ref lineBounds, font, InstrumentUtils.GarminGreen);
            }

            stringBuilder.Clear();

            if (states.NoSmokingSign)
            {
                stringBuilder.Append("NO SMOKING");
                DrawEcamMemoLine(rc, stringBuilder, ref lineBounds, font, InstrumentUtils.GarminGreen);
            }
        }

        public static void DrawEcamStatus(RenderingContext rc, StringBuilder stringBuilder, Rectangle bounds, int font, EcamMemoStates states)
        {
            Rectangle lineBounds = bounds;
            lineBounds.Height /= 6;
            // Status lines use their own fixed green rather than InstrumentUtils.GarminGreen.
            Color statusColor = new Color(132, 189, 0);

            stringBuilder.Clear();

            if (states.ParkingBrake && states.IsOnGround)
            {
                stringBuilder.Append("PARK BRK");
                DrawEcamMemoLine(rc, stringBuilder, ref lineBounds, font, statusColor);
            }
        }

        /// <summary>
        /// Because lineBounds is passed by ref, the caller's rectangle moves down one line height
        /// after each draw, which is how successive memos stack.
        /// </summary>
        private static void DrawEcamMemoLine(RenderingContext rc, StringBuilder stringBuilder, ref Rectangle lineBounds, int font, Color color)
        {
            rc.DrawString(stringBuilder, ref lineBounds, font, color, VerticalAlignment.Top, HorizontalAlignment.Left);
            lineBounds.Y += lineBounds.Height;
        }
    }
}
