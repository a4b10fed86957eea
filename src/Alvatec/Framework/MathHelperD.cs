namespace Alvatec.Framework
{
    using System;

    /// <summary>
    /// Double-precision interpolation and angle helpers, plus 2D polygon helpers over Vector2D.
    /// </summary>
    public static class MathHelperD
    {
        public const double E = Math.E;
        public const double Log10E = 0.4342945;
        public const double Log2E = 1.442695;
        public const double Pi = Math.PI;
        public const double PiOver2 = Math.PI / 2.0d;
        public const double PiOver4 = Math.PI / 4.0d;
        public const double TwoPi = Math.PI * 2.0d;
        public const double PI = Math.PI;

        /// <summary>
        /// value1 gets weight 1 - amount1 - amount2, value2 gets amount1 and value3 gets amount2.
        /// Weights outside 0..1 extrapolate.
        /// </summary>
        public static double Barycentric(double value1, double value2, double value3, double amount1, double amount2)
        {
            return value1 + (value2 - value1) * amount1 + (value3 - value1) * amount2;
        }

        /// <summary>
        /// Passes through value2 at amount 0 and value3 at amount 1; value1 and value4 only shape
        /// the tangents.
        /// </summary>
        public static double CatmullRom(double value1, double value2, double value3, double value4, double amount)
        {
            double amountSquared = amount * amount;
            double amountCubed = amount * amountSquared;
            return 0.5 * (2.0 * value2 + (value3 - value1) * amount + (2.0 * value1 - 5.0 * value2 + 4.0 * value3 - value4) * amountSquared + (3.0 * value2 - value1 - 3.0 * value3 + value4) * amountCubed);
        }

        /// <summary>
        /// Bernstein form: returns a at t = 0 and d at t = 1. b and c pull the curve toward them
        /// but are generally not reached.
        /// </summary>
        public static double BezierCubic(double a, double b, double c, double d, double t)
        {
            double oneMinusT = 1.0d - t;
            double oneMinusTPow2 = oneMinusT * oneMinusT;
            double oneMinusTPow3 = oneMinusTPow2 * oneMinusT;
            double tPow2 = t * t;
            double tPow3 = tPow2 * t;

            return (oneMinusTPow3 * a) +
                (3 * oneMinusTPow2 * t * b) +
                (3 * oneMinusT * tPow2 * c) +
                (tPow3 * d);
        }

        public static double BezierQuadratic(double a, double b, double c, double t)
        {
            double oneMinusT = 1 - t;
            return
                 (oneMinusT * oneMinusT * a) +
                 (2 * oneMinusT * t * b) +
                 (t * t * c);
        }

        /// <summary>
        /// Max is applied before min, so when min &gt; max the result is min.
        /// </summary>
        public static double Clamp(double value, double min, double max)
        {
            value = value > max ? max : value;
            value = value < min ? min : value;
            return value;
        }

        public static double Distance(double value1, double value2)
        {
            return Math.Abs(value1 - value2);
        }

        public static double Hermite(double value1, double tangent1, double value2, double tangent2, double amount)
        {
            var v1 = value1;
            var v2 = value2;
            var t1 = tangent1;
            var t2 = tangent2;
            var s = amount;
            double result;
            var sCubed = s * s * s;
            var sSquared = s * s;

            // The endpoints are returned exactly so rounding in the cubic can't shift them.
            if (amount == 0.0d)
                result = value1;
            else if (amount == 1.0d)
                result = value2;
            else
                result = (2.0d * v1 - 2.0d * v2 + t2 + t1) * sCubed +
                    (3.0d * v2 - 3.0d * v1 - 2.0d * t1 - t2) * sSquared +
                    t1 * s +
                    v1;
            return result;
        }

        public static double Lerp(double value1, double value2, double amount)
        {
            return value1 + (value2 - value1) * amount;
        }

        public static double Max(double value1, double value2)
        {
            return Math.Max(value1, value2);
        }

        public static double Min(double value1, double value2)
        {
            return Math.Min(value1, value2);
        }

        public static double SmoothStep(double value1, double value2, double amount)
        {
            // It is expected that 0 < amount < 1
            // If amount < 0, return value1
            // If amount > 1, return value2
            var result = Clamp(amount, 0f, 1f);

            // Example: amount 0.25 gives weight 0.0625 × 2.5 = 0.15625.
            return Lerp(value1, value2, result * result * (3 - 2 * result));
        }

        public static double SmootherStep(double value1, double value2, double amount)
        {
            // It is expected that 0 < amount < 1
            // If amount < 0, return value1
            // If amount > 1, return value2
            var result = Clamp(amount, 0f, 1f);
            // Quintic with zero first and second derivatives at both ends. Amount 0.25 gives about
            // 0.1035.
            result = result * result * result * (result * (result * 6 - 15) + 10);

            return Lerp(value1, value2, result);
        }

        public static double ToDegrees(this double radians)
        {
            // Factor = 180 / pi
            return radians * 57.295779513082320876798154814105;
        }

        public static double ToRadians(double degrees)
        {
            // Factor = pi / 180
            return degrees * 0.017453292519943295769236907684886;
        }

        public static double WrapAngle(double angle)
        {
            // IEEERemainder gives a value in [-π, π]. The checks below map -π to π, so the result
            // lies in (-π, π]. Example: 3π/2 becomes -π/2.
            angle = Math.IEEERemainder(angle, Math.PI * 2);
            if (angle <= -Pi)
                angle += Math.PI * 2;
            else if (angle > Pi)
                angle -= Math.PI * 2;
            return angle;
        }

        /// <summary>
        /// World position to screen, as XNA's Viewport.Project: X and Y in viewport pixels (Y
        /// down), Z the depth in MinDepth..MaxDepth; Z above MaxDepth means behind the camera.
        /// </summary>
        public static Vector3D Project(Microsoft.Xna.Framework.Graphics.Viewport viewport, Vector3D source, MatrixD projection, MatrixD view, MatrixD world)
        {
            MatrixD worldViewProjection = world * view * projection;
            Vector3D projected = Vector3D.Transform(source, worldViewProjection);
            double w = source.X * worldViewProjection.M14 + source.Y * worldViewProjection.M24 + source.Z * worldViewProjection.M34 + worldViewProjection.M44;
            projected /= w;
            projected.X = (projected.X + 1.0) * 0.5 * viewport.Width + viewport.X;
            projected.Y = (-projected.Y + 1.0) * 0.5 * viewport.Height + viewport.Y;
            projected.Z = projected.Z * (viewport.MaxDepth - viewport.MinDepth) + viewport.MinDepth;
            return projected;
        }

        /// <summary>
        /// Inverse of Project for a viewport given by its rectangle and depth range.
        /// </summary>
        public static Vector3D Unproject(Vector3D source, MatrixD projection, MatrixD view, MatrixD world, double x, double y, double width, double height, double minDepth, double maxDepth)
        {
            MatrixD inverseWorldViewProjection = MatrixD.Invert(world * view * projection);
            source.X = (source.X - x) / width * 2.0 - 1.0;
            source.Y = -((source.Y - y) / height * 2.0 - 1.0);
            source.Z = (source.Z - minDepth) / (maxDepth - minDepth);
            Vector3D unprojected = Vector3D.Transform(source, inverseWorldViewProjection);
            double w = source.X * inverseWorldViewProjection.M14 + source.Y * inverseWorldViewProjection.M24 + source.Z * inverseWorldViewProjection.M34 + inverseWorldViewProjection.M44;
            return unprojected / w;
        }

        /// <summary>
        /// Even-odd test of the point (x, y) against a polygon stored as latitude, longitude pairs:
        /// x is compared with the longitudes and y with the latitudes.
        /// </summary>
        public static bool PointInCoordinatesPolygon(double[] coordinates, double x, double y)
        {
            bool inside = false;
            int count = coordinates.Length / 2;
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                double yi = coordinates[i * 2], xi = coordinates[i * 2 + 1];
                double yj = coordinates[j * 2], xj = coordinates[j * 2 + 1];
                if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi)
                    inside = !inside;
            }
            return inside;
        }

        #region Collide Methods

        /// <summary>
        /// Returns the cross product of 3 vertices
        /// </summary>
        /// <param name="p0">first</param>
        /// <param name="p1">second</param>
        /// <param name="p2">third</param>
        /// <returns>Cross product</returns>
        private static double Cross(Vector2D p0, Vector2D p1, Vector2D p2)
        {
            // Positive when p0→p1→p2 turns counter-clockwise (Y up), negative when clockwise, zero
            // when collinear.
            return (p1.X - p0.X) * (p2.Y - p0.Y) - (p1.Y - p0.Y) * (p2.X - p0.X);
        }

        /// <summary>
        /// Compares two points and returns their ordering respectively
        /// </summary>
        /// <param name="p0">first</param>
        /// <param name="p1">second</param>
        /// <returns></returns>
        private static int ComparePoints(Vector2D p0, Vector2D p1)
        {
            // Orders by X, then by Y when X is equal.
            if (p0.X == p1.X && p0.Y == p1.Y)
                return 0;

            if (p0.X < p1.X || (p0.X == p1.X && p0.Y < p1.Y))
                return -1;

            return 1;
        }

        /// <summary>
        /// Generates a convex hull out of an array of points. 
        /// </summary>
        public static Vector2D[] ConvexHull(Vector2D[] points)
        {
            // Sorts the caller's array in place. Returns the hull counter-clockwise (Y up),
            // starting from the lowest-X point, without repeating the first point.
            int count = points.Length;
            int hullCount = 0;
            // The monotone chain pushes at most 2 × count points, so this buffer cannot overflow.
            Vector2D[] hull = new Vector2D[2 * count];

            // points need to be sorted by x coordinate
            Array.Sort(points, ComparePoints);

            // build lower hull
            for (int i = 0; i < count; i++)
            {
                // The <= 0 test also drops collinear and duplicate points, so only corners are
                // kept.
                while (hullCount >= 2 &&
                       Cross(hull[hullCount - 2], hull[hullCount - 1], points[i]) <= 0)
                    hullCount--;

                hull[hullCount++] = points[i];
            }

            // build upper hull
            for (int i = count - 2, t = hullCount + 1; i >= 0; i--)
            {
                // t keeps the finished lower hull from being popped while the upper one is built.
                while (hullCount >= t &&
                       Cross(hull[hullCount - 2], hull[hullCount - 1], points[i]) <= 0)
                    hullCount--;

                hull[hullCount++] = points[i];
            }

            // resize the array
            Array.Resize(ref hull, hullCount-1);

            return hull;
        }

        /// <summary>
        /// Calculates if the point is inside the polygon
        /// </summary>
        /// <param name="point">The point to test</param>
        /// <param name="polygon">The vertices of the polygon</param>
        /// <returns>True if the point is inside the polygon</returns>
        public static bool PointInPolygon(ref Vector2D point, System.Collections.Generic.IList<Vector2D> polygon)
        {
            /*
             * This algorithm uses the Jordan curve theorem, which basically states that 
             * if you can draw a infinite ray from a point in any direction and it crosses 
             * the edge of the polygon an odd number of times, it is inside the polygon.
             * 
             * Any odd number means true, an even number is false.
             */

            // A temporary variable to hold our data. This will change after every check
            bool oddNodes = false;

            // j starts at the last vertex so that the first edge closes the polygon
            int j = polygon.Count - 1;

            // increment through how many vertices a polygon has
            for (int i = 0; i < polygon.Count; i++)
            {
                // Get the x and y coordinates on the polygon
                double vertexX1 = polygon[i].X;
                double vertexY1 = polygon[i].Y;

                // Get the x and y coordinate points on the polygon
                double vertexX2 = polygon[j].X;
                double vertexY2 = polygon[j].Y;

                // Rather than reset through each increment, the loop has to see to see 
                // the points come and go. ie, 0-1, 1-2, 2-0 → 0-1, 1-2, 2-0.
                if (vertexY1 < point.Y && vertexY2 >= point.Y || 
                    vertexY2 < point.Y && vertexY1 >= point.Y)
                {
                    // Edges lying wholly to the right of the point can't cross the leftward ray,
                    // so they are skipped. The half-open Y test above counts a vertex lying
                    // exactly at point.Y once. It also guarantees vertexY1 differs from vertexY2,
                    // so the division below never divides by zero.
                    if (vertexX1 <= point.X || vertexX2 <= point.X)
                    {
                        double calcX = vertexX1 + (point.Y - vertexY1) / (vertexY2 - vertexY1) * (vertexX2 - vertexX1);

                        // The XOR operator (^) in C works to calculate if the values 
                        // in the array get flipped after every iteration
                        oddNodes ^= calcX < point.X;
                    }
                }

                j = i;
            }

            // The bool will only change to the opposite value when it is migrating 
            // through the polygon
            return oddNodes;
        }

        /// <summary>
        /// Returns a bounding rectangle around a polygon
        /// </summary>
        /// <param name="points">Polygon coordinates</param>
        /// <returns>Bounding coordinates</returns>
        public static RectangleD GetBounds(System.Collections.Generic.IEnumerable<Vector2D> points)
        {
            // Double.MinValue is the most negative double, so the first point sets all four
            // bounds.
            double minY = Double.MaxValue;
            double maxY = Double.MinValue;
            double minX = Double.MaxValue;
            double maxX = Double.MinValue;

            foreach (Vector2D item in points)
            {
                minY = Math.Min(minY, item.Y);
                maxY = Math.Max(maxY, item.Y);
                minX = Math.Min(minX, item.X);
                maxX = Math.Max(maxX, item.X);
            }

            return RectangleD.FromMinMax(minX, minY, maxX, maxY);
        }

        /// <summary>
        /// Calculates the centroid of a polygon that is not self intersecting
        /// </summary>
        /// <param name="polygon">Array of points creating a polygon</param>
        /// <param name="centroid">Centroid point</param>
        public static void Centroid(Vector2D[] polygon, out Vector2D centroid)
        {
            // Shoelace sums. At least one vertex is required. The sign of signedArea depends on
            // winding but cancels in the final division, so either winding works. A zero-area
            // polygon divides by zero.
            double signedArea = 0.0;
            double x0 = 0.0; // Current vertex X
            double y0 = 0.0; // Current vertex Y
            double x1 = 0.0; // Next vertex X
            double y1 = 0.0; // Next vertex Y
            double a = 0.0;  // Partial signed area

            // For all vertices except last
            centroid.X = 0;
            centroid.Y = 0;
            int i = 0;
            for (; i < polygon.Length - 1; ++i)
            {
                x0 = polygon[i].X;
                y0 = polygon[i].Y;
                x1 = polygon[i + 1].X;
                y1 = polygon[i + 1].Y;
                a = x0 * y1 - x1 * y0;
                signedArea += a;
                centroid.X += (x0 + x1) * a;
                centroid.Y += (y0 + y1) * a;
            }

            // Do last vertex separately to avoid performing an expensive
            // modulus operation in each iteration.
            x0 = polygon[i].X;
            y0 = polygon[i].Y;
            x1 = polygon[0].X;  
            y1 = polygon[0].Y;
            a = x0 * y1 - x1 * y0;
            signedArea += a;
            centroid.X += (x0 + x1) * a;
            centroid.Y += (y0 + y1) * a;

            // Example: unit square (0,0),(1,0),(1,1),(0,1) has terms a of 0, 1, 1, 0, area 1 and X
            // sum 3, so centroid X = 3 / 6 = 0.5; Y works out the same.
            signedArea *= 0.5;
            centroid.X /= (6.0 * signedArea);
            centroid.Y /= (6.0 * signedArea);

        }

        /// <summary>
        /// Returns the centroid by value.
        /// </summary>
        public static Vector2D Centroid(Vector2D[] polygon)
        {
            Vector2D output = Vector2D.Zero;
            Centroid(polygon, out output);
            return output;
        }

        /// <summary>
        /// Returns the squared distance between two points
        /// </summary>
        /// <param name="p0">P0.</param>
        /// <param name="p1">P1.</param>
        public static double DistanceSquared(ref Vector2D p0, ref Vector2D p1)
        {
            double diffX = p0.X - p1.X;
            double diffY = p0.Y - p1.Y;
            return diffX * diffX + diffY * diffY;
        }

        /// <summary>
        /// Finds the distance (squared) from any 2D point
        /// to the closest point on a line.
        /// </summary>
        /// <param name="p">The point to check.</param>
        /// <param name="p0">Point 1.</param>
        /// <param name="p1">Point 2.</param>
        /// <param name="closestPoint">The closest point on the line.</param>
        /// <returns>The distance.</returns>
        public static double DistanceSquared(ref Vector2D p, ref Vector2D p0, ref Vector2D p1, out Vector2D closestPoint)
        {
            // A zero-length segment reduces to the distance to p0.
            double dist = DistanceSquared(ref p0, ref p1);

            if (dist == 0)
            {
                closestPoint = p0;
                return DistanceSquared(ref p, ref p0);
            }

            // tt is p's projection along p0→p1: 0 at p0, 1 at p1. Values outside that range clamp
            // to the nearer endpoint. Example: p (1,1), p0 (0,0), p1 (2,0) gives tt = 2 / 4 = 0.5,
            // closest point (1,0), result 1.
            double tt = ((p.X - p0.X) * (p1.X - p0.X) + (p.Y - p0.Y) * (p1.Y - p0.Y)) / dist;

            if (tt < 0)
            {
                closestPoint = p0;
            }
            else if (tt > 1)
            {
                closestPoint = p1;
            }
            else
            {
                closestPoint.X = p0.X + (p1.X - p0.X) * tt;
                closestPoint.Y = p0.Y + (p1.Y - p0.Y) * tt;
            }

            return DistanceSquared(ref p, ref closestPoint);
        }

        /// <summary>
        /// Finds the distance (squared) from any 2D point
        /// to the closest point on a polygon.
        /// </summary>
        /// <param name="p">The point to check.</param>
        /// <returns>The distance squared from point p.</returns>
        /// <param name="polygon">The polygon to check.</param>
        public static double DistanceSquared(ref Vector2D p, Vector2D[] polygon, out Vector2D closestPoint)
        {
            closestPoint = Vector2D.Zero;
            double distSquared = double.MaxValue;
            Vector2D closest = Vector2D.Zero;

            // i trails j, starting at the last vertex, so the closing edge is included. An empty
            // polygon returns double.MaxValue with closestPoint at zero.
            for (int i = polygon.Length - 1, j = 0; j < polygon.Length; i = j++)
            {
                double calcDistSquared = DistanceSquared(ref p, ref polygon[i], ref polygon[j], out closest);
                // Strict < keeps the first edge found when distances tie.
                if (calcDistSquared < distSquared)
                {
                    distSquared = calcDistSquared;
                    closestPoint = closest;
                }
            }

            return distSquared;
        }
        #endregion
    }
}
