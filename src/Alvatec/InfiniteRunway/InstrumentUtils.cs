/*
 * Drawing helpers for instruments on a RenderingContext: named colors, a red crossed-out error
 * box, mapping a clamped value to a pixel coordinate inside a rectangle, a value bug marker, and
 * piecewise linear table lookup. Every helper that pushes a transform or opacity pops it again
 * before returning.
 */
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Framework;
using System;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public partial class InstrumentUtils
    {
        private static StringBuilder stringBuilder = new StringBuilder();

        public static Microsoft.Xna.Framework.Color GarminGreen = new Microsoft.Xna.Framework.Color(0, 249, 0);
        public static Microsoft.Xna.Framework.Color GarminSpeedTapeGreen = new Microsoft.Xna.Framework.Color(66, 182, 73);
        public static Microsoft.Xna.Framework.Color GarminYellow = new Microsoft.Xna.Framework.Color(248, 248, 73);
        public static Microsoft.Xna.Framework.Color GarminBlue = new Microsoft.Xna.Framework.Color(8, 236, 243);
        public static Microsoft.Xna.Framework.Color GarminDarkBlue = new Microsoft.Xna.Framework.Color(19, 145, 182);
        public static Microsoft.Xna.Framework.Color GarminMagenta = new Microsoft.Xna.Framework.Color(255, 0, 255);

        public static Microsoft.Xna.Framework.Color BoeingLCDBackgroundColor = new Microsoft.Xna.Framework.Color(11, 11, 23);
        public static Microsoft.Xna.Framework.Color BoeingMagenta = new Microsoft.Xna.Framework.Color(248, 000, 248);
        public static Microsoft.Xna.Framework.Color BoeingBlue = new Microsoft.Xna.Framework.Color(0, 128, 255);
        public static Microsoft.Xna.Framework.Color BoeingGreen = new Microsoft.Xna.Framework.Color(128, 064, 000);

        /// <summary>
        /// Draws the rectangle outline at 30% opacity, then both red diagonals at width 3 at full
        /// opacity, since Pop restores opacity first.
        /// </summary>
        public static void DrawGarminError(RenderingContext rc, ref Microsoft.Xna.Framework.Rectangle bounds)
        {
            rc.PushOpacity(0.3f);
            rc.DrawRectangle(bounds, Microsoft.Xna.Framework.Color.Red, Microsoft.Xna.Framework.Color.Transparent, 1, 0);
            rc.Pop();

            rc.MoveTo(bounds.X, bounds.Y);
            rc.LineTo(bounds.Right, bounds.Bottom);
            rc.MoveTo(bounds.X, bounds.Bottom);
            rc.LineTo(bounds.Right, bounds.Y);
            rc.Stroke(Microsoft.Xna.Framework.Color.Red, 3);
            rc.ClosePath(false);
        }

        /// <summary>
        /// Same cross as the other overload, over a filled rectangle at 30% opacity.
        /// </summary>
        public static void DrawGarminError(RenderingContext rc, int x, int y, int width, int height)
        {
            rc.PushOpacity(0.3f);
            rc.FillRectangle(x, y, width, height, Microsoft.Xna.Framework.Color.Red);
            rc.Pop();

            rc.BeginPath();
            rc.MoveTo(x, y);
            rc.LineTo(x + width, y + height);
            rc.MoveTo(x, y + height);
            rc.LineTo(x + width, y);
            rc.Stroke(Microsoft.Xna.Framework.Color.Red, 3);
            rc.ClosePath(false);
        }

        /// <summary>
        /// Maps with y growing upward: the minimum lands on Bottom, the maximum on Top. With Y 100,
        /// height 200, range 0 to 100 and value 25, the fraction is 0.25 and the result is 100 +
        /// (300 - 150) = 250.
        /// </summary>
        public static float ToControl(float currentMin, float currentMax, ref Microsoft.Xna.Framework.Rectangle bounds, double currentValue)
        {
            currentValue = Math.Max(currentMin, Math.Min(currentMax, currentValue));
            return bounds.Top + (bounds.Bottom - (float)(bounds.Y + ((currentValue - currentMin) / (currentMax - currentMin) * bounds.Height)));
        }
        /// <summary>
        /// The minimum lands on Y, the maximum on Bottom; the same example as ToControl gives 100 +
        /// 50 = 150.
        /// </summary>
        public static float ToControlYDown(float currentMin, float currentMax, ref Microsoft.Xna.Framework.Rectangle bounds, double currentValue)
        {
            currentValue = Math.Max(currentMin, Math.Min(currentMax, currentValue));
            return (float)(bounds.Y + ((currentValue - currentMin) / (currentMax - currentMin) * bounds.Height));
        }
        /// <summary>
        /// Same mapping along x, from X to X + Width.
        /// </summary>
        public static float ToControlX(float currentMin, float currentMax, ref Microsoft.Xna.Framework.Rectangle bounds, double currentValue)
        {
            currentValue = Math.Max(currentMin, Math.Min(currentMax, currentValue));
            return (float)(bounds.X + ((currentValue - currentMin) / (currentMax - currentMin) * bounds.Width));
        }

        /// <summary>
        /// Uses GarminBlue.
        /// </summary>
        public static void RenderBug(RenderingContext rc, float xOffset, float yOffset, float rotation, float scale = 1.0f, bool outline = false)
        {
            RenderBug(rc, xOffset, yOffset, rotation, GarminBlue, scale, outline);
        }

        /// <summary>
        /// Pushes translation, rotation and scale in that order and pops all three. In local units
        /// the bug spans x -12 to 12 and y -8 to 0, with a V-notch at the center dipping to y -2;
        /// filled or stroked with strokeWidth.
        /// </summary>
        public static void RenderBug(RenderingContext rc, float xOffset, float yOffset, float rotation, Microsoft.Xna.Framework.Color color, float scale = 1.0f, bool outline = false, float strokeWidth = 1)
        {
            rc.PushTranslation(xOffset, yOffset);
            rc.PushRotation(rotation);
            rc.PushScale(scale);
            int halfHeight = 8;
            if (!outline)
            {
                rc.BeginPath();
                rc.AddRectangle(-12f, -halfHeight, 7f, halfHeight);
                rc.AddTriangle(-5f, -halfHeight, 0f, -2f, -5f, -2f);
                rc.AddRectangle(5f, -halfHeight, 7f, halfHeight);
                rc.AddTriangle(5f, -halfHeight, 5f, -2f, 0f, -2f);
                // A 24-wide strip from y -2 to 0 joins the two blocks under the notch.
                rc.AddRectangle(-12f, -2f, 24f, 2);
                rc.Fill(color);
                rc.ClosePath(false);
            }

            if (outline)
            {
                rc.BeginPath();
                rc.MoveTo(-12f, 0f);
                rc.LineTo(-12f, -halfHeight);
                rc.LineTo(-5f, -halfHeight);
                rc.LineTo(0f, -2);
                rc.LineTo(5f, -halfHeight);
                rc.LineTo(12f, -halfHeight);
                rc.LineTo(12, 0);
                rc.LineTo(-12, 0);
                rc.Stroke(color, strokeWidth);
                rc.ClosePath(false);
            }

            rc.Pop();
            rc.Pop();
            rc.Pop();
        }

        /// <summary>
        /// Piecewise linear lookup; inputValues must be ascending, and outputValues must have at
        /// least as many entries. With inputs [0, 10, 20], outputs [0, 100, 400] and value 15, it
        /// interpolates between 100 and 400 at fraction 0.5.
        /// </summary>
        public static float GetValue(float[] inputValues, float[] outputValues, float inputValue)
        {
            // Values at or past the last input return the last output, and values below the first
            // input return the first, so no extrapolation happens.
            if (inputValue >= inputValues[inputValues.Length - 1])
            {
                return outputValues[inputValues.Length - 1];
            }
            else if (inputValue < inputValues[0])
            {
                return outputValues[0];
            }

            int index = Array.BinarySearch(inputValues, inputValue);

            // On a miss BinarySearch returns the complement of the next larger element's index;
            // for 15 that is ~2, which becomes segment start 1. An exact hit keeps its index,
            // giving fraction 0.
            if (index < 0)
            {
                index = ~index - 1;
            }

            // Keeps the index from going below 0.
            index = index < 0 ? 0 : index;

            return LerpUtils.Lerp(outputValues[index], outputValues[index + 1], (inputValue - inputValues[index]) / (inputValues[index + 1] - inputValues[index]));
        }
    }
}
