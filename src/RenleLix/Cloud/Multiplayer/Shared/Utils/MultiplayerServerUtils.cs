/*
 * Shared helpers for unit conversion, compass headings, a reference matrix at a geographic
 * location, and a short text form of a Guid.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;

namespace RenleLix.Cloud.Multiplayer.Shared.Utils
{
    /// <summary>
    /// Utils that are shared between worlderver and things
    /// </summary>
    public class MultiplayerServerUtils
    {
        /// <summary>
        /// Heading 0 lies along -Z and heading 90 along +X.
        /// </summary>
        static Vector3D North = new Vector3D(0, 0, -1);
        static Vector3D East = new Vector3D(1, 0, 0);


        /// <summary>
        /// GetReferenceMatrixAtLocation
        /// </summary>
        public static MatrixD GetReferenceMatrixAtLocation(ref Coordinate location, double altitude)
        {
            // Degrees are turned into radians before they go to the geodesy call.
            var latitude = MathHelperD.ToRadians(location.Latitude);
            var longititude = MathHelperD.ToRadians(location.Longitude);
            int xV = 0;
            int yV = 0;
            int zV = 0;

            // The call below assigns this matrix through its out parameter, so the identity value
            // never reaches the caller.
            var poserUTMTransform = MatrixD.Identity;

            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, latitude, longititude, altitude, xV, yV, zV, out poserUTMTransform);

            return poserUTMTransform;
        }


        /// <summary>
        /// ConvertMetersToFeet
        /// </summary>
        public static double ConvertMetersToFeet(double Value)
        {
            // For example, 10 m / 0.3048 ≈ 32.81 ft.
            return Value / 0.3048;
        }

        /// <summary>
        /// ConvertFeetToMeters
        /// </summary>
        public static double ConvertFeetToMeters(double Value)
        {
            return Value * 0.3048;  //1 foot = 0.3048 meters
        }

        public static double ConvertMetersPerSecToKnots(Double value)
        {
            // For example, 100 m/s gives about 194.4 knots.
            return value * 1.94384449;
        }

        public static double GetHeading(Vector3D at)
        {
            // Drops the vertical part so only the horizontal direction counts; normalizing then
            // makes Acos return the angle.
            at.Y = 0.0;
            at.Normalize();

            // B = A * cos (rad)
            double heading = MathHelperD.ToDegrees((float)Math.Acos(Vector3D.Dot(North, at)));
            // Acos only covers 0–180, so westward vectors are mirrored. For example, (-1, 0, 0)
            // gives 90 from North and a negative East dot, so the result is 270.
            if (Vector3D.Dot(East, at) < 0.0)
            {
                heading = 360.0 - heading;
            }
            // A NaN from Acos or normalization is reported as heading 0.
            if (double.IsNaN(heading))
            {
                heading = 0.0;
            }
            return heading;
        }

        /// <summary>
        /// ConvertMetersPerSecToFeetPerMinutes
        /// </summary>
        public static double ConvertMetersPerSecToFeetPerMinutes(double p)
        {
            // For example, 1 m/s gives about 196.85 ft/min.
            return p * 196.850394;
        }

        /// <summary>
        /// ShortID
        /// </summary>
        public static string ShortID(Guid id)
        {
            // Takes the first four hex digits of the Guid's default string form.
            return id.ToString().Substring(0, 4);
        }

        /// <summary>
        /// Measures from the frame's Forward and Right axes instead of fixed North and East. The
        /// vector is neither flattened nor normalized here, so Acos returns the angle only for unit
        /// vectors. Dot products outside [-1, 1] end as NaN, which becomes 0.
        /// </summary>
        public static double GetHeading(Vector3D at, MatrixD referenceFrame)
        {
            // B = A * cos (rad)
            double heading = MathHelperD.ToDegrees((double)(Math.Acos(Vector3D.Dot(referenceFrame.Forward, at))));
            if (Vector3D.Dot(referenceFrame.Right, at) < 0.0)
            {
                heading = 360.0 - heading;
            }
            if (double.IsNaN(heading))
            {
                heading = 0.0;
            }
            return heading;
        }
    }
}
