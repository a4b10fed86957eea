/*
 * Simplifies a polyline by recursive Douglas–Peucker reduction, keeping a point when it lies
 * farther than the tolerance from the chord between the current endpoints. A point within
 * tolerance is still treated as just over it when a nearby angle is sharper than 45 degrees, so
 * tight corners survive. Kept points are appended to the caller's list, and each split point is
 * added only once.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.Framework.Utils {
    public class PathSimplificationUtils {
        public static void DouglasPeuckerReduction(IList<Vector2D> points, int start, int end, double tolerance, ref List<Vector2D> resultPoints) {
            if (points.Count < 2) {
                return;
            }

            // When the endpoints coincide, as in a closed path, the last index is dropped so the
            // chord runs to the point before it.
            if (points[start]==points[end]) {
                end--;
            }

            double maxDistance = 0;
            int index = start;

            for (var idx = start + 1; idx < end; ++idx) {
                double distance = PerpendicularDistance(points[start], points[end], points[idx]);

                if (distance <= tolerance) {
                    double angle1 = Math.PI;
                    double angle2 = Math.PI;

                    // angle1 is measured at the previous point, between the next point and the one
                    // before the previous point; angle2 is measured at the next point, between the
                    // previous point and the one after the next. Each stays pi when its neighbours
                    // fall outside the list.
                    if (idx > 1 && idx < points.Count - 1) {
                        angle1 = Angle(points[idx-1], points[idx+1], points[idx-2]);
                    }

                    if (idx < points.Count - 2 && idx > 0) {
                        angle2 = Angle(points[idx+1], points[idx-1], points[idx+2]);
                    }

                    if ((angle1 < Math.PI / 4) || (angle2 < Math.PI / 4)) {
                        // Raises the distance to 1.00001 times the tolerance, just above it, so
                        // the corner can be chosen as a split point unless a point farther from
                        // the chord exists.
                        distance = tolerance + 1E-5 * tolerance;
                    }
                }

                if (distance > maxDistance) {
                    index = idx;
                    maxDistance = distance;
                }
            }

            if (maxDistance > tolerance) {
                DouglasPeuckerReduction(points, start, index, tolerance, ref resultPoints);
                if (resultPoints.Count > 0) {
                    // The left half ends with points[index], which the right half adds again as
                    // its start, so this duplicate is removed.
                    resultPoints.RemoveAt(resultPoints.Count - 1);
                }
                DouglasPeuckerReduction(points, index, end, tolerance, ref resultPoints);
            } else {
                resultPoints.Add(points[start]);
                resultPoints.Add(points[end]);
            }
        }

        public static double PerpendicularDistance(Vector2D Point1, Vector2D Point2, Vector2D Point) {
            if (Point1 == Point2) {
                return Vector2D.Distance(Point1, Point);
            }

            // p is the triangle's area by the shoelace formula and q is the chord length, so 2p/q
            // is the triangle's height. Example: (0,0), (4,0), (1,3) gives p = 6, q = 4 and a
            // distance of 3.
            double p = Math.Abs(0.5 * (Point1.X*Point2.Y + Point2.X*Point.Y + Point.X*Point1.Y - Point2.X*Point1.Y - Point.X*Point2.Y - Point1.X*Point.Y));
            double q = Math.Sqrt(Math.Pow(Point1.X - Point2.X, 2) + Math.Pow(Point1.Y - Point2.Y, 2));
            double distance = p / q * 2;

            return distance;
        }

        /// <summary>
        /// Angle at Point1 between the directions to Point2 and Point3, in radians from 0 to pi.
        /// </summary>
        public static double Angle(Vector2D Point1, Vector2D Point2, Vector2D Point3) {
            Vector2D va = Point2 - Point1;
            Vector2D vb = Point3 - Point1;

            return Math.Abs(Math.Acos(Vector2D.Dot(va, vb) / (va.Length() * vb.Length())));
        }
    }
}
