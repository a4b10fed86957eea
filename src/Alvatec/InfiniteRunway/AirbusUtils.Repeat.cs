/*
 * Draws round dial gauges and framed text panels. RenderCircularScale takes a CircularGaugeInfo by
 * value and fills in default colours, ticks and labels on that local copy. It then draws a layered
 * track, coloured bands, tick marks with labels, an optional dot and the numeric value; the two
 * public gauge methods only forward to it. DrawEcamMemo and DrawEcamStatus both begin with
 * DrawEcamMemoLine, which draws a framed header from whatever text the caller left in the builder
 * and then clears it. The message text is then appended to the emptied builder.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Alvatec.Audio;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Settings for one dial. Colors, StartValues and EndValues are parallel arrays, one band per
    /// index; Ticks holds angles in radians and Labels the numbers printed at major ticks;
    /// smallFont and largeFont index rc.Fonts. The struct is copied on each call but the arrays it
    /// points to are not, so RenderCircularScale's in-place reordering of StartValues and EndValues
    /// reaches the caller, while the arrays it creates do not.
    /// </summary>
    public struct CircularGaugeInfo
    {
        public Color[] Colors;
        public float[] StartValues;
        public float[] EndValues;
        public float[] Labels
        {
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set;
        }
        public float MinValue;
        public float MaxValue;
        public float StartAngle;
        public float EndAngle;
        /// <summary>
        /// Starting digit count passed with Value to AppendNumber; RenderCircularScale may lower it
        /// to 0 when no Labels are given.
        /// </summary>
        public int Precision;
        public float[] Ticks;
        /// <summary>
        /// Drawn only when strictly between MinValue and MaxValue, so the default 0 with MinValue 0
        /// shows nothing.
        /// </summary>
        public float BlueDot;

        public float Value;

        public int smallFont;
        public int largeFont;
    }

    public static partial class AirbusUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RenderCircularScale(RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            // Taken from the pool and handed back at the end; the method has no early return, so
            // every path reaches the Free call.
            var stringBuilder = rc.StringBuilderPool.Alloc();
            stringBuilder.Clear();

            // Angles are radians: StartAngle is turned back a quarter turn, then moved by the
            // fixed 1.131 to give where the track begins, and the track sweeps EndAngle -
            // StartAngle from there.
            float startAngle = (float)(info.StartAngle - Math.PI/2);
            float gaugeWidth = 18;
            // The dial centre sits at (size/2, size/2) measured from the origin, not from
            // instrumentBounds.X/Y; example: width 200 gives size 168, centre (84, 84) and a track
            // radius of 168 * 0.34 = 57.12.
            float size = instrumentBounds.Width * 0.84f;
            float offsetX = size * 0.5f;
            float offsetY = size * 0.5f;
            Vector2 offset = new Vector2(offsetX, offsetY);
            float gaugeStartAngle = startAngle + 1.131f;
            float gaugeEndAngle = gaugeStartAngle + info.EndAngle - info.StartAngle;

            // Swaps any band whose start exceeds its end so each band runs low to high; indices
            // past either value array are left alone. When Colors is null, one default-valued
            // colour makes a single band at index 0.
            if(info.Colors != null)
                for(int i = 0; i < info.Colors.Length; i++)
                {
                    if(info.StartValues != null && info.EndValues != null
                        && i < info.StartValues.Length && i < info.EndValues.Length
                        && info.StartValues[i] > info.EndValues[i])
                    {
                        var buffer = info.EndValues[i];
                        info.EndValues[i] = info.StartValues[i];
                        info.StartValues[i] = buffer;
                    }
                }
            else
                info.Colors = new Color[1];

            int buffer2 = info.Precision;
            // Example: min 0, max 100, precision 2 → 100 ≥ 20, so the loop lowers buffer2 to 0;
            // it never exceeds the given precision.
            if(info.MaxValue - info.MinValue >= 10*buffer2 && info.Labels == null)
            {
                // Each decrement only makes 10 * buffer2 smaller, so once entered the loop always
                // ends at 0; supplied Labels or a negative Precision keep the given count.
                while(buffer2 > 0 && info.MaxValue - info.MinValue >= 10*buffer2)
                    buffer2--;
            }

            // Four rings share one radius with widths 34, 30, 18 and 14, each given a larger
            // DepthBias than the one before, forming a bordered track.
            rc.PrimitiveBatch.DrawArc(new PrimitiveSettings { Color = new Color(16, 16, 16), Width = gaugeWidth + 16, Filled = false, DepthBias = 0.00001f }, offset, size * 0.34f, gaugeStartAngle, gaugeEndAngle, 256);
            rc.PrimitiveBatch.DrawArc(new PrimitiveSettings { Color = new Color(42, 41, 39), Width = gaugeWidth + 12, Filled = false, DepthBias = 0.00002f }, offset, size * 0.34f, gaugeStartAngle, gaugeEndAngle, 256);


            rc.PrimitiveBatch.DrawArc(new PrimitiveSettings { Color = new Color(30, 30, 30), Width = gaugeWidth, Filled = false, DepthBias = 0.00003f }, offset, size * 0.34f, gaugeStartAngle, gaugeEndAngle, 256);
            rc.PrimitiveBatch.DrawArc(new PrimitiveSettings { Color = new Color(16, 16, 16), Width = gaugeWidth - 4, Filled = false, DepthBias = 0.00004f }, offset, size * 0.34f, gaugeStartAngle, gaugeEndAngle, 256);

            for (int i = 0; i < info.Colors.Length; i++)
            {
                float normRangeStart;
                float normRangeEnd;
                if (info.StartValues != null 
                    && info.EndValues != null 
                    && i < info.StartValues.Length 
                    && i < info.EndValues.Length)
                {
                    // Values map linearly onto half a turn from the track start, whatever EndAngle
                    // - StartAngle is, because the lerp from π to 2π has π taken off again below.
                    // Example: min 0, max 100 and a band from 25 to 75 give 0.25 and 0.75, an arc
                    // from gaugeStartAngle + π/4 to gaugeStartAngle + 3π/4. MaxValue must differ
                    // from MinValue, or the division gives infinities or NaN.
                    normRangeStart = (info.StartValues[i] - info.MinValue) / (info.MaxValue - info.MinValue);
                    normRangeEnd = (info.EndValues[i] - info.MinValue) / (info.MaxValue - info.MinValue);
                }
                else
                {
                    // A band with no matching value entries covers the whole half turn.
                    normRangeStart = 0;
                    normRangeEnd = 1;
                }
                float gaugeAngle = MathHelper.Lerp((float)Math.PI, (float)(2 * Math.PI), normRangeStart);
                float gaugeAngle2 = MathHelper.Lerp((float)Math.PI, (float)(2 * Math.PI), normRangeEnd);

                rc.PrimitiveBatch.DrawArc(new PrimitiveSettings { Color = info.Colors[i], Width = gaugeWidth * 0.32f, Filled = false, DepthBias = 0.00004f }, offset, size * 0.34f, gaugeStartAngle + gaugeAngle - (float)Math.PI, gaugeStartAngle + gaugeAngle2 - (float)Math.PI, 256);
            }
            // Defaults are built when either array is missing: one tick per 4 units plus one,
            // spread evenly from π to 2π and labelled 0, 4, 8 and so on from zero rather than from
            // MinValue. Example: min 0, max 20 gives 6 ticks at π, 1.2π … 2π. Only the local copy
            // of info receives them, so they are rebuilt on every call. A range of at least 4
            // keeps Ticks.Length - 1 above zero.
            if (info.Ticks == null || info.Labels == null)
            {
                info.Ticks = new float[(int)((info.MaxValue - info.MinValue) / 4 + 1)];
                info.Labels = new float[info.Ticks.Length];
                for (int i = 0; i < info.Ticks.Length; i++)
                {
                    info.Ticks[i] = (float)Math.PI + i / (float)(info.Ticks.Length - 1) * (float)Math.PI;
                    info.Labels[i] = i * 4;
                }
            }

            foreach (var tick in info.Ticks)
            {
                // A tick is major, with a longer mark and a label, only when its angle is an exact
                // float multiple of 2π divided by the tick count. The mark points along angle tick
                // - π, so ticks from π to 2π run from 0 to π, and it extends outward from radius
                // 0.23 * size/2.
                float tickLength = tick % (2 * (float)Math.PI/ info.Ticks.Length) == 0 ? 0.045f : 0.025f;
                Vector2 tickVector = new Vector2((float)Math.Cos(tick - Math.PI), (float)Math.Sin(tick - Math.PI));

                rc.PrimitiveBatch.DrawLine(new PrimitiveSettings { Color = Color.White, Width = 4, DepthBias = 0.00003f }, offset + tickVector * offsetX * (0.23f + tickLength), offset + tickVector * offsetX * 0.23f);
                if (tick % (2 * (float)Math.PI/ info.Ticks.Length) == 0)
                {
                    tickVector *= -1;
                    Vector2 fontVector = new Vector2((float)(Math.Cos(tick - Math.PI*7/12)), (float)(Math.Sin(tick - Math.PI*7/12)));
                    // The label index is the tick's angle past π as a fraction of a full turn,
                    // times the tick count, truncated.
                    rc.StringBuilderPool.BuildNumber(stringBuilder, info.Labels[(int)(((tick - Math.PI)/(2*Math.PI))*(float)info.Ticks.Length)]);
                    // The label anchor is instrumentBounds' top-left, moved by an angle-dependent
                    // share of the measured text width, pushed along the reversed tick direction
                    // by 0.55 of the text size, and lowered by 13 * fontVector.Y; instrumentBounds
                    // is a by-value copy here.
                    instrumentBounds.X += (int)(-(int)(rc.Fonts[info.smallFont].MeasureString(stringBuilder, 16) * 0.5f).X*(0.5f - (float)Math.Cos(tick - Math.PI/2)/2) + (int)(-(rc.Fonts[info.smallFont].MeasureString(stringBuilder, 16.0f) * 0.55f) * tickVector).X*(1.5f - (float)Math.Cos(tick - Math.PI/2)));
                    instrumentBounds.Y += (int)((int)(-(rc.Fonts[info.smallFont].MeasureString(stringBuilder, 16.0f) * 0.55f) * tickVector).Y*(1.5f - (float)Math.Cos(tick - Math.PI/2)) + (int)(13*fontVector.Y));
                    rc.DrawOutlinedText(stringBuilder, info.smallFont, new Vector2((float)instrumentBounds.X, (float)instrumentBounds.Y), Color.White, Color.Black, 17.0f);
                    // These two adjustments subtract exactly what the two before the draw added,
                    // since truncation toward zero is symmetric, so each label starts from the
                    // unshifted bounds.
                    instrumentBounds.X += (int)((int)(rc.Fonts[info.smallFont].MeasureString(stringBuilder, 16) * 0.5f).X*(0.5f - (float)Math.Cos(tick - Math.PI/2)/2) - (int)(-(rc.Fonts[info.smallFont].MeasureString(stringBuilder, 16.0f) * 0.55f) * tickVector).X*(1.5f - (float)Math.Cos(tick - Math.PI/2)));
                    instrumentBounds.Y -= (int)((int)(-(rc.Fonts[info.smallFont].MeasureString(stringBuilder, 16.0f) * 0.55f) * tickVector).Y*(1.5f - (float)Math.Cos(tick - Math.PI/2)) + (int)(13*fontVector.Y));
                }
            }
            // The dot uses the same half-turn mapping as the bands but sits on radius size/2,
            // moved 28 pixels down, as a circle of radius 5.5.
            if (info.BlueDot > info.MinValue && info.BlueDot < info.MaxValue)
            {
                float normRangeBlueDot = (info.BlueDot - info.MinValue) / (info.MaxValue - info.MinValue);
                float gaugeAngleBlue = MathHelper.Lerp((float)Math.PI, (float)(2 * Math.PI), normRangeBlueDot);
                Vector2 fontPos = offset + (offsetX) * new Vector2((float)Math.Cos(gaugeStartAngle + gaugeAngleBlue - Math.PI), (float)Math.Sin(gaugeStartAngle + gaugeAngleBlue - Math.PI));
                rc.PrimitiveBatch.DrawCircle(new PrimitiveSettings { Color = new Color(0, 151, 199), DepthBias = 0.00005f }, fontPos + new Vector2(0, 28), 5.5f);
            }

            // The builder still holds the last label, so it is cleared before Value is written
            // with buffer2 as the precision argument.
            stringBuilder.Clear().AppendNumber(info.Value, buffer2);
            // The text's right edge sits (StartAngle + EndAngle) * 123 pixels left of
            // instrumentBounds.Right, with a text size of size * 0.1; example: angles 0 and 1 give
            // 123.
            Vector2 textOffset = new Vector2((float)(info.StartAngle + info.EndAngle), 0)*123;
            rc.DrawOutlinedText(stringBuilder, info.largeFont, new Vector2(instrumentBounds.Right - textOffset.X, instrumentBounds.Center.Y + 3.5f), Color.White, Color.Black, size*0.1f, TextAlignment.Right);
            
            rc.StringBuilderPool.Free(stringBuilder);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawEnginePowerGauge(StringBuilder stringBuilder, RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            // The given builder is not passed on; the scale draws with one taken from rc's pool.
            RenderCircularScale(rc, gameTime, instrumentBounds, info);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawEGTGauge(StringBuilder stringBuilder, RenderingContext rc, GameTime gameTime, Rectangle instrumentBounds, CircularGaugeInfo info)
        {
            // Same forwarding as DrawEnginePowerGauge; the two differ only in name.
            RenderCircularScale(rc, gameTime, instrumentBounds, info);
        }

        /// <summary>
        /// Per-frame inputs for the memo and status panels; DrawEcamMemo compares Throttle with 0
        /// and 0.208 and AltitudeAGL with 12.192, in whatever units the caller supplies.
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawEcamMemo(RenderingContext rc, StringBuilder stringBuilder, Rectangle bounds, int font, EcamMemoStates states)
        {
            // The header row is 30 high; DrawEcamMemoLine moves it to Y + 4 with height 24, so
            // memoBounds.Bottom becomes bounds.Y + 28 and the message is drawn at bounds.Y + 44.
            Rectangle memoBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, 30);
            // Prints the caller's text as a green header and clears the builder, so the chain
            // below starts from empty.
            DrawEcamMemoLine(rc, stringBuilder, ref memoBounds, font, Color.LightGreen);

            // Only the first matching condition appends, so order sets priority: on the ground
            // with both signs on, NON SMOKING is passed over and SEATBELT shows. LDG LT ON and
            // ANTI COL ON each appear twice; the early checks catch descent and positive throttle,
            // the later ones climb and zero throttle.
            if (states.NoSmokingSign && !states.IsOnGround)
            {
                //NON SMOKING
                stringBuilder.Append("NON SMOKING");
            }
            else if (states.SeatbeltSign)
            {
                //SEATBELT
                stringBuilder.Append("SEATBELT");
            }
            else if (states.LandingLight && states.VerticalSpeed < 0)
            {
                //LDG LT ON
                stringBuilder.Append("LDG LT ON");
            }
            else if (states.StrobeLight && states.Throttle > 0)
            {
                //ANTI COL ON
                stringBuilder.Append("ANTI COL ON");
            }
            else if (states.ParkingBrake && states.Throttle <= 0.208f && states.Throttle > 0 && (states.AirspeedChangeRate > 0 || !states.IsOnGround))
            {
                //PARKING BRAKE NOT SET
                stringBuilder.Append("PARKING BRAKE NOT SET");
            }
            else if (states.IsOnRunway && states.IsOnGround && states.AirspeedChangeRate < 0)
            {
                // SLOW DOWN
                stringBuilder.Append("SLOW DOWN");
            }
            else if (states.VerticalSpeed > 0 && states.AltitudeAGL <= 12.192f)
            {
                //RUNWAY TOO SHORT
                stringBuilder.Append("RUNWAY TOO SHORT");
            }
            else if (states.ParkingBrake && states.Throttle > 0.208f && !states.IsOnGround)
            {
                //PARKING BRAKE ON
                stringBuilder.Append("PARKING BRAKE ON");
            }
            else if (states.LandingLight && states.VerticalSpeed > 0)
            {
                //LDG LT ON
                stringBuilder.Append("LDG LT ON");
            }
            else if (states.StrobeLight && states.Throttle == 0)
            {
                //ANTI COL ON
                stringBuilder.Append("ANTI COL ON");
            }
            else if (stringBuilder.Length == 0)
            {
                // Reached only when no condition matched; the header call left the builder empty,
                // so nothing more is drawn.
                return;
            }
            
            // The message uses bounds.X rather than the shifted header X.
            DrawOutlinedText(rc, stringBuilder, font, Color.Yellow, Color.Black, new Vector2(bounds.X, memoBounds.Bottom + 16));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawEcamStatus(RenderingContext rc, StringBuilder stringBuilder, Rectangle bounds, int font, EcamMemoStates states)
        {
            Rectangle memoBounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, 30);
            // Unlike the single-choice memo, every set flag below adds its own entry.
            DrawEcamMemoLine(rc, stringBuilder, ref memoBounds, font, Color.LightBlue);

            if(states.ParkingBrake)
                stringBuilder.AppendLine("PARKING BRAKE ....... ON");

            if(states.LandingLight)
                stringBuilder.AppendLine("LDG LT ON");

            if(states.StrobeLight)
                stringBuilder.AppendLine("ANTI COL ON");

            if(stringBuilder.Length == 0)
                return;

            // AppendLine ends each entry with a newline, so after carriage returns are removed the
            // split leaves one empty entry at the end; example: parking brake and strobe give
            // three entries, the last one empty. Rows are 20 pixels apart, starting at bounds.Y +
            // 26.
            var strings = stringBuilder.ToString().Replace("\r", "").Split('\n');
            for(int i = 0; i < strings.Length; i++)
            {
                DrawOutlinedText(rc, stringBuilder.Clear().Append(strings[i]), font, Color.White, Color.Black, new Vector2(bounds.X, memoBounds.Bottom - 2 + i * 20));
                
                // The parking brake entry is always appended first, so it is on row 0 and the
                // extra speed brake text goes on row 1.
                if(strings[i] == "PARKING BRAKE ....... ON")
                    DrawOutlinedText(rc, stringBuilder.Clear().Append("SPEED BRAKE ....... ARM"), font, Color.White, Color.Black, new Vector2(bounds.X, memoBounds.Bottom - 2 + 1 * 20));
            }

            DrawOutlinedText(rc, stringBuilder, font, Color.White, Color.Black, new Vector2(bounds.X, memoBounds.Bottom - 2 + (strings.Length+1) * 20));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawEcamMemoLine(RenderingContext rc, StringBuilder stringBuilder, ref Rectangle lineBounds, int font, Color color)
        {
            // The frame starts 24 pixels left of the row and 12 above it, is 752 wide, and takes
            // its height from the row before the ref changes below; a 30-high row gives a 30-high
            // frame.
            rc.PrimitiveBatch.DrawRectangle(new PrimitiveSettings { Color = color, Filled = false, DepthBias = 0.0008f, Width = 4.0f }, lineBounds.X - 24, lineBounds.Y - 12, 752, lineBounds.Bottom  - lineBounds.Y, 16);

            // These changes reach the caller through ref, and the caller places later text from
            // the new Bottom.
            lineBounds.X += 80;
            lineBounds.Y += 4;
            lineBounds.Width = 604;
            lineBounds.Height = 24;
            DrawOutlinedText(rc, stringBuilder, font, color, Color.Black, new Vector2(lineBounds.X, lineBounds.Y), TextAlignment.Center);

            // Clearing here lets callers append body text to the same builder.
            stringBuilder.Clear();
        }
    }
}
