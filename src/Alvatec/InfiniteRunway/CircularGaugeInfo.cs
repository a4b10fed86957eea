/*
 * Describes one circular gauge: value range and angle sweep in degrees, colored bands as
 * index-matched Colors, StartValues and EndValues arrays, tick and label values, needle and marker
 * values, and font ids.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public struct CircularGaugeInfo
    {
        public Color[] Colors;
        public float[] StartValues;
        public float[] EndValues;
        public float MinValue;
        public float MaxValue;
        public float StartAngle;
        public float EndAngle;
        public int Precision;
        public float[] Ticks;
        public float BlueDot;
        public float Value;

        float[] _labels;
        public float[] Labels { readonly get { return _labels; } internal set { _labels = value; } }

        public int smallFont, largeFont;
    }
}
