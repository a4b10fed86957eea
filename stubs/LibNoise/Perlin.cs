// Stands in for LibNoise.Xna's Perlin generator: octaves of 3D gradient noise.
using System;

// Namespaces that callers import and use nothing from.
namespace LibNoise
{
}

namespace LibNoise.Generator
{
}

namespace LibNoise.Xna.Operator
{
}

namespace LibNoise.Xna
{
    /// <summary>
    /// How a lattice cell is blended: straight lines, a cubic or a quintic curve.
    /// </summary>
    public enum QualityMode
    {
        Low,
        Medium,
        High
    }
}

namespace LibNoise.Xna.Generator
{
    using LibNoise.Xna;

    /// <summary>
    /// Sum of OctaveCount gradient noises; each octave doubles the frequency and multiplies the
    /// amplitude by Persistence. Values lie roughly in -1..1.
    /// </summary>
    public class Perlin
    {
        private static readonly byte[] permutation = MakePermutation();

        public double Frequency { get; set; } = 1.0;
        public double Persistence { get; set; } = 0.5;
        public int OctaveCount { get; set; } = 6;
        public QualityMode Quality { get; set; } = QualityMode.Medium;

        public double GetValue(double x, double y, double z)
        {
            double value = 0, amplitude = 1;
            x *= Frequency; y *= Frequency; z *= Frequency;
            for (int octave = 0; octave < OctaveCount; octave++)
            {
                value += Gradient(x, y, z, octave) * amplitude;
                // Lacunarity is fixed at 2 in this stub; LibNoise's Perlin has settable Lacunarity
                // and Seed properties, and its seed changes with every octave.
                x *= 2; y *= 2; z *= 2;
                amplitude *= Persistence;
            }

            return value;
        }

        private double Gradient(double x, double y, double z, int octave)
        {
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y), z0 = (int)Math.Floor(z);
            double fx = x - x0, fy = y - y0, fz = z - z0;
            double u = Blend(fx), v = Blend(fy), w = Blend(fz);
            double[] c = new double[8];
            for (int i = 0; i < 8; i++)
            {
                int dx = i & 1, dy = (i >> 1) & 1, dz = i >> 2;
                // The gradients come from this stub's own shuffled table, so values differ from
                // LibNoise's for the same inputs and settings.
                int h = permutation[(permutation[(permutation[(x0 + dx + octave * 31) & 255] + y0 + dy) & 255] + z0 + dz) & 255];
                c[i] = Dot(h, fx - dx, fy - dy, fz - dz);
            }

            double a = Lerp(Lerp(c[0], c[1], u), Lerp(c[2], c[3], u), v);
            double b = Lerp(Lerp(c[4], c[5], u), Lerp(c[6], c[7], u), v);
            return Lerp(a, b, w);
        }

        private double Blend(double t)
        {
            switch (Quality)
            {
                case QualityMode.Low:
                    return t;
                case QualityMode.High:
                    return t * t * t * (t * (t * 6 - 15) + 10);
                default:
                    return t * t * (3 - 2 * t);
            }
        }

        private static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }

        // Dot product with one of the twelve cube-edge directions picked by the hash.
        private static double Dot(int hash, double x, double y, double z)
        {
            switch (hash % 12)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                case 3: return -x - y;
                case 4: return x + z;
                case 5: return -x + z;
                case 6: return x - z;
                case 7: return -x - z;
                case 8: return y + z;
                case 9: return -y + z;
                case 10: return y - z;
                default: return -y - z;
            }
        }

        private static byte[] MakePermutation()
        {
            var table = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                table[i] = (byte)i;
            }

            var random = new Random(1);
            for (int i = 255; i > 0; i--)
            {
                int j = random.Next(i + 1);
                (table[i], table[j]) = (table[j], table[i]);
            }

            return table;
        }
    }
}
