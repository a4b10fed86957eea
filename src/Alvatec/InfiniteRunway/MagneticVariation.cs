/*
 * Computes magnetic declination from a degree-6 spherical-harmonic expansion with fixed
 * coefficients. For each degree n and order m, it builds the Schmidt semi-normalised associated
 * Legendre functions and their colatitude derivatives by recurrence. The loop adds each term to a
 * north and an east field component, and the angle between the two sums is the result. No date,
 * altitude or ellipsoid enters the computation.
 */
using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Magnetic variation from the main field of the World Magnetic Model 2020 to degree 6, on a
    /// sphere at sea level.
    /// </summary>
    public static class MagneticVariation
    {
        // Schmidt semi-normalised Gauss coefficients in nT, row n holds m = 0..n, from degree 1.
        static readonly double[][] G =
        {
            new double[] { -29404.5, -1450.7 },
            new double[] { -2500, 2982, 1676.8 },
            new double[] { 1363.9, -2381, 1236.2, 525.7 },
            new double[] { 903.1, 809.4, 86.2, -309.4, 47.9 },
            new double[] { -234.4, 363.1, 187.8, -140.7, -151.2, 13.7 },
            new double[] { 65.9, 65.6, 73, -121.5, -36.2, 13.5, -64.7 }
        };

        /// <summary>
        /// Rows match G; the m = 0 entries are zero because that order has no sine term.
        /// </summary>
        static readonly double[][] H =
        {
            new double[] { 0, 4652.9 },
            new double[] { 0, -2991.6, -734.8 },
            new double[] { 0, -82.2, 241.8, -542.9 },
            new double[] { 0, 282, -158.4, 199.8, -350.1 },
            new double[] { 0, 47.7, 208.4, -121.3, 32.2, 99.1 },
            new double[] { 0, -19.1, 25, 52.7, -64.4, 9, 68.1 }
        };

        /// <summary>
        /// Variation in degrees at the coordinate, east positive.
        /// </summary>
        public static double GetMagneticVariation(Coordinate coordinate)
        {
            // degree is 6, and the arrays are sized 7 by 7 so they can be indexed directly by n
            // and m.
            int degree = G.Length;
            // Colatitude, e.g. latitude 30 gives 60 degrees.
            double theta = MathHelperD.ToRadians(90 - coordinate.Latitude);
            // sin is clamped to 1e-9 so that the division by sin in the east term stays finite at
            // the poles.
            double cos = Math.Cos(theta), sin = Math.Max(Math.Sin(theta), 1e-9);
            var p = new double[degree + 1, degree + 1];
            var dp = new double[degree + 1, degree + 1];
            // P(0,0) = 1 seeds both recurrences; dp[0,0] stays 0.
            p[0, 0] = 1;
            double north = 0, east = 0;
            for (int n = 1; n <= degree; n++)
            {
                for (int m = 0; m <= n; m++)
                {
                    if (n == m)
                    {
                        // Sectoral step: k is 1 for n = 1 and otherwise sqrt((2n-1)/(2n)), e.g. n
                        // = 2 gives sqrt(3/4), about 0.866.
                        double k = n == 1 ? 1 : Math.Sqrt((2.0 * n - 1) / (2.0 * n));
                        p[n, n] = k * sin * p[n - 1, n - 1];
                        // Product-rule derivative of k·sin·P(n-1,n-1) with respect to colatitude.
                        dp[n, n] = k * (sin * dp[n - 1, n - 1] + cos * p[n - 1, n - 1]);
                    }
                    else
                    {
                        // Uses the two previous degrees. For n = 1, m = 0, a is 1 and b is 0, so
                        // P(1,0) = cos. For m = n-1, b is 0 and the unfilled p[n-2, m] drops out.
                        double a = (2.0 * n - 1) / Math.Sqrt(n * n - m * m);
                        double b = n > 1 ? Math.Sqrt(((n - 1.0) * (n - 1) - m * m) / (n * n - m * m)) : 0;
                        p[n, m] = a * cos * p[n - 1, m] - (n > 1 ? b * p[n - 2, m] : 0);
                        dp[n, m] = a * (cos * dp[n - 1, m] - sin * p[n - 1, m]) - (n > 1 ? b * dp[n - 2, m] : 0);
                    }

                    double g = G[n - 1][m], h = H[n - 1][m];
                    double mLon = m * coordinate.LongitudeRad;
                    // North component: (g cos mλ + h sin mλ) times dP/dθ, summed over all n and m.
                    north += (g * Math.Cos(mLon) + h * Math.Sin(mLon)) * dp[n, m];
                    // East component: m(g sin mλ − h cos mλ) times P / sinθ; every m = 0 term adds
                    // nothing.
                    east += m * (g * Math.Sin(mLon) - h * Math.Cos(mLon)) * p[n, m] / sin;
                }
            }

            // Only the ratio of east to north matters, so common scale factors cancel; equal east
            // and north give 45 degrees, and east is positive.
            return MathHelperD.ToDegrees(Math.Atan2(east, north));
        }
    }
}
