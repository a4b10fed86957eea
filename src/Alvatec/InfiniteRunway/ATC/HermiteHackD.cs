/*
 * Places a point along a cubic Hermite curve by approximate distance travelled rather than by
 * curve parameter. Init samples the curve at eleven evenly spaced parameters and stores each point
 * with its running path length, normalised to 0..1. GetValue then linearly interpolates between
 * the two samples that bracket the requested fraction. Init must run before GetValue.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.ATC
{
    public class HermiteHackD
    {
        /// <summary>
        /// X, Y and Z hold a sampled position; W holds the path length up to it, as a fraction of
        /// the total once Init finishes.
        /// </summary>
        Vector4D[] hermitePoints = new Vector4D[11];
        double hermiteTotalDistance;

        public void Init(ref Vector3D value1, ref Vector3D tangent1, ref Vector3D value2, ref Vector3D tangent2)
        {
            hermiteTotalDistance = 0;
            Vector3D previousPoint = Vector3D.Zero;
            for (float i = 0; i < hermitePoints.Length; ++i)
            {
                // Loop index 0..10 gives curve parameters 0.0, 0.1, … 1.0.
                double amount = i / 10.0;
                Vector3D hermiteResult = Vector3D.Hermite(value1, tangent1, value2, tangent2, amount);
                if (i != 0)
                {
                    hermiteTotalDistance += (hermiteResult - previousPoint).Length();
                }

                Vector4D hermiteCache = new Vector4D(hermiteResult, hermiteTotalDistance);
                hermitePoints[(int)i] = hermiteCache;
                previousPoint = hermiteResult;
            }

            for (int i = 0; i < hermitePoints.Length; ++i)
            {
                // Example: a total of 20 and a running length of 5 give W 0.25, so the first
                // sample has W 0 and the last has W 1.
                hermitePoints[i].W /= hermiteTotalDistance;
            }
        }

        public Vector3D GetValue(double ratio)
        {
            if (ratio <= 0)
            {
                return new Vector3D(hermitePoints[0].X, hermitePoints[0].Y, hermitePoints[0].Z);
            }

            if (ratio >= 1)
            {
                return new Vector3D(hermitePoints[hermitePoints.Length - 1].X, hermitePoints[hermitePoints.Length - 1].Y, hermitePoints[hermitePoints.Length - 1].Z);
            }

            Vector4D result = Vector4D.Zero;
            for (int i = 0; i < hermitePoints.Length; ++i)
            {
                Vector4D point = hermitePoints[i];
                if (point.W >= ratio)
                {
                    // found the two points, now interpolate within them
                    if (i == 0)
                    {
                        return new Vector3D(hermitePoints[0].X, hermitePoints[0].Y, hermitePoints[0].Z);
                    }

                    Vector4D previousPoint = hermitePoints[i - 1];
                    // Example: ratio 0.3 between W 0.25 and 0.35 gives weight 0.5, the midpoint of
                    // the segment.
                    Vector4D.Lerp(ref previousPoint, ref point, (ratio - previousPoint.W) / (point.W - previousPoint.W), out result);
                    break;
                }
            }

            return new Vector3D(result.X, result.Y, result.Z);
        }
    }
}
