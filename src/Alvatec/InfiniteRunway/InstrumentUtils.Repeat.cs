/*
 * Offers shared colours and small drawing helpers for instrument displays. The colours are public
 * static fields, not readonly, so assigning one changes it for every user. The error helpers take
 * bounds either as a Rectangle or as four ints and stretch one error sprite over that area.
 */
using System.Runtime.CompilerServices;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Alvatec.Audio;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public class InstrumentUtils
    {
        private static StringBuilder stringBuilder;

        public static Color GarminGreen = new Color(12, 168, 148);
        public static Color GarminSpeedTapeGreen = new Color(58, 187, 174);
        public static Color GarminYellow = new Color(255, 190, 11);
        public static Color GarminBlue = new Color(20, 201, 252);
        public static Color GarminDarkBlue = new Color(20, 50, 252);
        public static Color GarminMagenta = new Color(248, 140, 247);

        public static Color BoeingLCDBackgroundColor = new Color(20, 20, 20);
        public static Color BoeingMagenta = new Color(81, 10, 80);

        public static Color BoeingBlue = new Color(14, 51, 133);
        public static Color BoeingGreen = new Color(15, 163, 77);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawGarminError(RenderingContext rc, ref Rectangle bounds)
        {
            // Only unpacks the rectangle; the ref bounds are left unchanged.
            DrawGarminError(rc, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawGarminError(RenderingContext rc, int x, int y, int width, int height)
        {
            var bounds = new Rectangle(x, y, width, height);
            // A white tint leaves the sprite's own colours as they are.
            rc.SpriteBatch.Draw(AssetManager.GetTexture2D("Cockpit Analog Gauges.MM-GEA-ML-Error"), bounds, Color.White);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RenderBug(RenderingContext rc, float xOffset, float yOffset, float rotation, float scale = 1, bool outline = false)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RenderBug(RenderingContext rc, float xOffset, float yOffset, float rotation, Color color, float scale = 1, bool outline = false, float strokeWidth = 1)
        {

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DrawTraffic(RenderingContext rc, int radius, double altitude, float heading, double aircraftLatitude, double aircraftLongitude, int centerX, int centerY, int maxRange, int font)
        {

        }
    }
}
