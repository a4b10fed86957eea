/*
 * Models a reference ellipsoid from its two semi-axes and converts points between three forms:
 * geodetic latitude, longitude and height; Earth-centred Cartesian (ECEF); and local east-north-up
 * (ENU) frames around an origin. The constructor computes every derived constant once, and the
 * conversions read those cached values. ENU conversions always pass through the origin's ECEF
 * position, and the LLA-to-ENU and ENU-to-LLA array helpers chain two array conversions through a
 * temporary array. The rhumb helpers treat short moves as flat offsets on a sphere whose radius is
 * the semi-major axis, and Widen and Offset build on them. Each single-point converter has an
 * array twin with the same formula, so a change to one must be copied to the other.
 */
using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Values are set only in the constructor through private setters, so a Datum, including the
    /// shared Wgs84 instance, does not change after it is built.
    /// </summary>
    public class Datum
    {
        // Datum that used all over world 
        private static readonly Datum wgs84;
        private double semiMajorAxis;
        private double semiMinorAxis;
        private double semiMajorAxisSquared;
        private double semiMinorAxisSquared;
        private double flattening;
        private double inverseFlattening;
        private double firstEccentricity;
        private double firstEccentricitySquared;
        private double secondEccentricity;
        private double secondEccentricitySquared;
        private double meanRadius;

        static Datum()
        {
            // With a = 6378137 m and b = 6356752.314245 m, flattening is about 0.0033528, inverse
            // flattening about 298.257 and the first eccentricity squared about 0.00669438.
            wgs84 = new Datum(6378137.0, 6356752.314245);
        }

        public static Datum Wgs84
        {
            get
            {
                return wgs84;
            }
        }

        public double SemiMajorAxis
        {
            get
            {
                return semiMajorAxis;
            }
            private set
            {
                semiMajorAxis = value;
            }
        }

        public double SemiMinorAxis
        {
            get
            {
                return semiMinorAxis;
            }
            private set
            {
                semiMinorAxis = value;
            }
        }

        public double SemiMajorAxisSquared
        {
            get
            {
                return semiMajorAxisSquared;
            }
            private set
            {
                semiMajorAxisSquared = value;
            }
        }

        public double SemiMinorAxisSquared
        {
            get
            {
                return semiMinorAxisSquared;
            }
            private set
            {
                semiMinorAxisSquared = value;
            }
        }

        public double Flattening
        {
            get
            {
                return flattening;
            }
            private set
            {
                flattening = value;
            }
        }

        public double InverseFlattening
        {
            get
            {
                return inverseFlattening;
            }
            private set
            {
                inverseFlattening = value;
            }
        }

        public double FirstEccentricity
        {
            get
            {
                return firstEccentricity;
            }
            private set
            {
                firstEccentricity = value;
            }
        }

        public double FirstEccentricitySquared
        {
            get
            {
                return firstEccentricitySquared;
            }
            private set
            {
                firstEccentricitySquared = value;
            }
        }

        public double SecondEccentricity
        {
            get
            {
                return secondEccentricity;
            }
            private set
            {
                secondEccentricity = value;
            }
        }

        public double SecondEccentricitySquared
        {
            get
            {
                return secondEccentricitySquared;
            }
            private set
            {
                secondEccentricitySquared = value;
            }
        }

        public double MeanRadius
        {
            get
            {
                return meanRadius;
            }

            private set
            {
                meanRadius = value;
            }
        }

        /// <summary>
        /// Takes both axes in metres and expects the semi-major axis to be larger. Equal axes make
        /// InverseFlattening a double division by zero, which gives Infinity rather than an
        /// exception. A minor axis larger than the major one makes the square roots below return
        /// NaN.
        /// </summary>
        public Datum(double semiMajorAxis, double semiMinorAxis)
        {
            // Init convertion vars to normal format
            SemiMajorAxis = semiMajorAxis;
            SemiMinorAxis = semiMinorAxis;
            SemiMajorAxisSquared = semiMajorAxis * semiMajorAxis;
            SemiMinorAxisSquared = semiMinorAxis * semiMinorAxis;
            // Worked value for Wgs84: (6378137 - 6356752.314245) / 6378137 = 21384.685755 /
            // 6378137 ≈ 0.0033528.
            Flattening = (semiMajorAxis - semiMinorAxis) / semiMajorAxis;
            InverseFlattening = semiMajorAxis / (semiMajorAxis - semiMinorAxis);
            FirstEccentricity = Math.Sqrt(semiMajorAxis * semiMajorAxis - semiMinorAxis * semiMinorAxis) / semiMajorAxis;
            // e² = (a² - b²) / a² is cached because every conversion below needs it. The second
            // eccentricity squared on the next lines uses b² as the divisor instead, giving about
            // 0.0067395 for Wgs84.
            FirstEccentricitySquared = (semiMajorAxis * semiMajorAxis - semiMinorAxis * semiMinorAxis) / (semiMajorAxis * semiMajorAxis);
            SecondEccentricity = Math.Sqrt(semiMajorAxis * semiMajorAxis - semiMinorAxis * semiMinorAxis) / semiMinorAxis;
            SecondEccentricitySquared = (semiMajorAxis * semiMajorAxis - semiMinorAxis * semiMinorAxis) / (semiMinorAxis * semiMinorAxis);
            // This is the arithmetic mean of the three semi-axes (a, a, b); for Wgs84 it is (2 ×
            // 6378137 + 6356752.314) / 3 ≈ 6371008.77 m.
            MeanRadius = (2.0 * semiMajorAxis + semiMinorAxis) / 3.0;
        }

        /// <summary>
        /// Latitude and longitude are read in degrees and Height in metres along the ellipsoid
        /// normal. N is the prime vertical radius a / sqrt(1 - e² sin²φ). Example: latitude 0,
        /// longitude 0, height 0 gives N = a, so the result is (6378137, 0, 0).
        /// </summary>
        public void ConvertLLAToECEF(ref Coordinate coordinateLLA, out Vector3D coordinateECEF)
        {
            // Init convertion vars to pi format
            double latitudeRadian = coordinateLLA.Latitude / 180.0 * Math.PI;
            double longitudeRadian = coordinateLLA.Longitude / 180.0 * Math.PI;
            double Cosineφ = Math.Cos(latitudeRadian);
            double Cosineγ = Math.Cos(longitudeRadian);
            double Sineφ = Math.Sin(latitudeRadian);
            double Sineyγ = Math.Sin(longitudeRadian);
            double SineSquφ = Sineφ * Sineφ;
            // Calculate prime vertical radius of curvature
            double PVRadius = SemiMajorAxis / Math.Sqrt(1.0 - (FirstEccentricitySquared * SineSquφ));
            // Calculate coordinates
            coordinateECEF.x = (PVRadius + coordinateLLA.Height) * Cosineφ * Cosineγ;
            coordinateECEF.y = (PVRadius + coordinateLLA.Height) * Cosineφ * Sineyγ;
            // The z term scales N by (1 - e²) because the ellipsoid is flattened at the poles. At
            // latitude 90, N = a / sqrt(1 - e²) = a²/b, and N(1 - e²) equals b, so z lands on the
            // semi-minor axis.
            coordinateECEF.z = (PVRadius * (1.0 - (FirstEccentricitySquared)) + coordinateLLA.Height) * Sineφ;
        }

        /// <summary>
        /// Loops over the source length, so destinationECEF must be at least that long or an
        /// IndexOutOfRangeException is thrown part way through, after some elements have already
        /// been written.
        /// </summary>
        public void ConvertLLAToECEF(Coordinate[] sourceLLA, Vector3D[] destinationECEF)
        {
            for (int i = 0; i < sourceLLA.Length; ++i)
            {
                // Init convertion vars to pi format
                double latitudeRadian = sourceLLA[i].Latitude / 180.0 * Math.PI;
                double longitudeRadian = sourceLLA[i].Longitude / 180.0 * Math.PI;
                double Cosineφ = Math.Cos(latitudeRadian);
                double Cosineγ = Math.Cos(longitudeRadian);
                double Sineφ = Math.Sin(latitudeRadian);
                double Sineyγ = Math.Sin(longitudeRadian);
                double SineSquφ = Sineφ * Sineφ;
                // Calculate prime vertical radius of curvature
                double PVRadius = SemiMajorAxis / Math.Sqrt(1.0 - (FirstEccentricitySquared * SineSquφ));
                // Calculate coordinates
                destinationECEF[i].x = (PVRadius + sourceLLA[i].Height) * Cosineφ * Cosineγ;
                destinationECEF[i].y = (PVRadius + sourceLLA[i].Height) * Cosineφ * Sineyγ;
                destinationECEF[i].z = (PVRadius * (1.0 - (FirstEccentricitySquared)) + sourceLLA[i].Height) * Sineφ;
            }
        }

        /// <summary>
        /// Returns degrees and a height in metres. Longitude comes straight from atan2. Latitude
        /// uses a single closed-form step with no iteration: Ψ is a parametric latitude from the
        /// flattened z, and Φ corrects it with e²-weighted cubes of sin Ψ and cos Ψ. Example: ECEF
        /// (a, 0, 0) gives Ψ = 0, Φ = atan2(0, a - e²a) = 0, N = a and height a/1 - a = 0, which
        /// reverses the LLA-to-ECEF example.
        /// </summary>
        public void ConvertECEFToLLA(ref Vector3D coordinateECEF, out Coordinate coordinateLLA)
        {
            // Calculate Longitude
            coordinateLLA.Longitude = ((Math.Atan2(coordinateECEF.y, coordinateECEF.x)) * 180.0) / Math.PI;
            // Calculate Height
            double Radius = Math.Sqrt((coordinateECEF.x * coordinateECEF.x) + (coordinateECEF.y * coordinateECEF.y));
            double Ψ = Math.Atan2(coordinateECEF.z, (Radius * Math.Sqrt(1.0 - FirstEccentricitySquared)));
            double SineΨ = Math.Sin(Ψ);
            double CosineΨ = Math.Cos(Ψ);
            double Φ = Math.Atan2(
                            coordinateECEF.z + (FirstEccentricitySquared / (1.0 - FirstEccentricitySquared)) *
                                SemiMinorAxis * (SineΨ * SineΨ * SineΨ),
                                Radius - (FirstEccentricitySquared * SemiMajorAxis * (CosineΨ * CosineΨ * CosineΨ))
                        );
            double RadiusCurvature = SemiMajorAxis / Math.Sqrt(1.0 - (FirstEccentricitySquared * Math.Sin(Φ) * Math.Sin(Φ)));
            // The height is the horizontal distance from the axis divided by cos Φ, which is the
            // distance along the normal to the axis, minus N.
            coordinateLLA.Height = (Radius / Math.Cos(Φ)) - RadiusCurvature;
            // Altitude and Height end up holding the same ellipsoidal height, and callers may read
            // either field.
            coordinateLLA.Altitude = coordinateLLA.Height;
            // Calculate Latitude
            double ΦdEG = (Φ * 180.0) / Math.PI;
            coordinateLLA.Latitude = ΦdEG;
        }

        /// <summary>
        /// Same formula per element as the single-point overload. destinationLLA must be at least
        /// as long as sourceECEF.
        /// </summary>
        public void ConvertECEFToLLA(Vector3D[] sourceECEF, Coordinate[] destinationLLA)
        {
            for (int i = 0; i < sourceECEF.Length; ++i)
            {
                // Calculate Longitude
                destinationLLA[i].Longitude = ((Math.Atan2(sourceECEF[i].y, sourceECEF[i].x)) * 180.0) / Math.PI;
                // Calculate Height
                double Radius = Math.Sqrt((sourceECEF[i].x * sourceECEF[i].x) + (sourceECEF[i].y * sourceECEF[i].y));
                double Ψ = Math.Atan2(sourceECEF[i].z, (Radius * Math.Sqrt(1.0 - FirstEccentricitySquared)));
                double SineΨ = Math.Sin(Ψ);
                double CosineΨ = Math.Cos(Ψ);
                double Φ = Math.Atan2(
                                sourceECEF[i].z + (FirstEccentricitySquared / (1.0 - FirstEccentricitySquared)) *
                                    SemiMinorAxis * (SineΨ * SineΨ * SineΨ),
                                    Radius - (FirstEccentricitySquared * SemiMajorAxis * (CosineΨ * CosineΨ * CosineΨ))
                            );
                double RadiusCurvature = SemiMajorAxis / Math.Sqrt(1.0 - (FirstEccentricitySquared * Math.Sin(Φ) * Math.Sin(Φ)));
                destinationLLA[i].Height = (Radius / Math.Cos(Φ)) - RadiusCurvature;
                destinationLLA[i].Altitude = destinationLLA[i].Height;
                // Calculate Latitude
                double ΦdEG = (Φ * 180.0) / Math.PI;
                destinationLLA[i].Latitude = ΦdEG;
            }
        }

        /// <summary>
        /// Subtracts the origin's ECEF position and then rotates the difference by the origin's
        /// latitude and longitude: x is east, y north and z up, all in metres. A source equal to
        /// the origin maps to (0, 0, 0). Example at origin latitude 0, longitude 0: an ECEF offset
        /// of (0, 0, 1) gives north y = 1, and an offset of (1, 0, 0) gives up z = 1.
        /// </summary>
        public void ConvertECEFToENU(ref Vector3D sourceECEF, ref Coordinate originLLA, out Vector3D destinationENU)
        {
            // Convert to radians in decimal degrees.
            double latitudeRadian = originLLA.Latitude / 180.0 * Math.PI;
            double longitudeRadian = originLLA.Longitude / 180.0 * Math.PI;
            Vector3D origin;
            ConvertLLAToECEF(ref originLLA, out origin);
            destinationENU.x = -Math.Sin(longitudeRadian) * (-origin.x + sourceECEF.x) + Math.Cos(longitudeRadian) * (-origin.y + sourceECEF.y);
            destinationENU.y = -Math.Sin(latitudeRadian) * Math.Cos(longitudeRadian) * (-origin.x + sourceECEF.x) - Math.Sin(latitudeRadian) * Math.Sin(longitudeRadian) * (-origin.y + sourceECEF.y) + Math.Cos(latitudeRadian) * (-origin.z + sourceECEF.z);
            destinationENU.z = Math.Cos(latitudeRadian) * Math.Cos(longitudeRadian) * (-origin.x + sourceECEF.x) + Math.Cos(latitudeRadian) * Math.Sin(longitudeRadian) * (-origin.y + sourceECEF.y) + Math.Sin(latitudeRadian) * (-origin.z + sourceECEF.z);
        }

        /// <summary>
        /// The origin's ECEF position is computed once before the loop and reused for every
        /// element. destinationENU must be at least as long as sourceECEF.
        /// </summary>
        public void ConvertECEFToENU(Vector3D[] sourceECEF, ref Coordinate originLLA, Vector3D[] destinationENU)
        {
            Vector3D origin;
            ConvertLLAToECEF(ref originLLA, out origin);
            for (int i = 0; i < sourceECEF.Length; ++i)
            {
                // Convert to radians in decimal degrees.
                double latitudeRadian = originLLA.Latitude / 180.0 * Math.PI;
                double longitudeRadian = originLLA.Longitude / 180.0 * Math.PI;
                destinationENU[i].x = -Math.Sin(longitudeRadian) * (-origin.x + sourceECEF[i].x) + Math.Cos(longitudeRadian) * (-origin.y + sourceECEF[i].y);
                destinationENU[i].y = -Math.Sin(latitudeRadian) * Math.Cos(longitudeRadian) * (-origin.x + sourceECEF[i].x) - Math.Sin(latitudeRadian) * Math.Sin(longitudeRadian) * (-origin.y + sourceECEF[i].y) + Math.Cos(latitudeRadian) * (-origin.z + sourceECEF[i].z);
                destinationENU[i].z = Math.Cos(latitudeRadian) * Math.Cos(longitudeRadian) * (-origin.x + sourceECEF[i].x) + Math.Cos(latitudeRadian) * Math.Sin(longitudeRadian) * (-origin.y + sourceECEF[i].y) + Math.Sin(latitudeRadian) * (-origin.z + sourceECEF[i].z);
            }
        }

        /// <summary>
        /// Applies the transpose of the ECEF-to-ENU rotation and then adds the origin, so for the
        /// same origin it reverses ConvertECEFToENU. Example at latitude 0, longitude 0: ENU (0, 0,
        /// h) becomes (origin.x + h, origin.y, origin.z).
        /// </summary>
        public void ConvertENUToECEF(ref Vector3D sourceENU, ref Coordinate originLLA, out Vector3D destinationECEF)
        {
            // Convert to radians in decimal degrees.
            double latitudeRadian = originLLA.Latitude / 180.0 * Math.PI;
            double longitudeRadian = originLLA.Longitude / 180.0 * Math.PI;
            Vector3D origin;
            ConvertLLAToECEF(ref originLLA, out origin);
            destinationECEF.x = -Math.Sin(longitudeRadian) * sourceENU.x - Math.Sin(latitudeRadian) * Math.Cos(longitudeRadian) * sourceENU.y + Math.Cos(latitudeRadian) * Math.Cos(longitudeRadian) * sourceENU.z + origin.x;
            destinationECEF.y = Math.Cos(longitudeRadian) * sourceENU.x - Math.Sin(latitudeRadian) * Math.Sin(longitudeRadian) * sourceENU.y + Math.Cos(latitudeRadian) * Math.Sin(longitudeRadian) * sourceENU.z + origin.y;
            destinationECEF.z = Math.Cos(latitudeRadian) * sourceENU.y + Math.Sin(latitudeRadian) * sourceENU.z + origin.z;
        }

        public void ConvertENUToECEF(Vector3D[] sourceENU, ref Coordinate originLLA, Vector3D[] destinationECEF)
        {
            Vector3D origin;
            ConvertLLAToECEF(ref originLLA, out origin);
            for (int i = 0; i < sourceENU.Length; ++i)
            {
                // Convert to radians in decimal degrees.
                double latitudeRadian = originLLA.Latitude / 180.0 * Math.PI;
                double longitudeRadian = originLLA.Longitude / 180.0 * Math.PI;
                destinationECEF[i].x = -Math.Sin(longitudeRadian) * sourceENU[i].x - Math.Sin(latitudeRadian) * Math.Cos(longitudeRadian) * sourceENU[i].y + Math.Cos(latitudeRadian) * Math.Cos(longitudeRadian) * sourceENU[i].z + origin.x;
                destinationECEF[i].y = Math.Cos(longitudeRadian) * sourceENU[i].x - Math.Sin(latitudeRadian) * Math.Sin(longitudeRadian) * sourceENU[i].y + Math.Cos(latitudeRadian) * Math.Sin(longitudeRadian) * sourceENU[i].z + origin.y;
                destinationECEF[i].z = Math.Cos(latitudeRadian) * sourceENU[i].y + Math.Sin(latitudeRadian) * sourceENU[i].z + origin.z;
            }
        }

        /// <summary>
        /// Allocates a temporary ECEF array on each call. destinationENU must be at least as long
        /// as sourceLLA.
        /// </summary>
        public void ConvertLLAtoENU(Coordinate[] sourceLLA, ref Coordinate originLLA, Vector3D[] destinationENU)
        {
            Vector3D[] sourceECEF = new Vector3D[sourceLLA.Length];
            ConvertLLAToECEF(sourceLLA, sourceECEF);
            ConvertECEFToENU(sourceECEF, ref originLLA, destinationENU);
        }

        /// <summary>
        /// Mirrors ConvertLLAtoENU: it goes through a temporary ECEF array, then converts that
        /// array to latitude, longitude and height.
        /// </summary>
        public void ConvertENUtoLLA(Vector3D[] sourceENU, ref Coordinate originLLA, Coordinate[] destinationLLA)
        {
            Vector3D[] destinationECEF = new Vector3D[sourceENU.Length];
            ConvertENUToECEF(sourceENU, ref originLLA, destinationECEF);
            ConvertECEFToLLA(destinationECEF, destinationLLA);
        }

        /// <summary>
        /// Treats the move as a flat step on a sphere of radius a. The bearing is in degrees
        /// clockwise from north. The latitude change is d·cos(bearing)/a, and the longitude change
        /// is divided by the cosine of the mid-latitude. Example: from (0, 0), bearing 0 and
        /// 111319.49 m give an angular distance of 0.0174533 rad, which is a new latitude of 1
        /// degree. Results are not wrapped, so longitude can pass ±180 and latitude ±90. A negative
        /// distance moves toward the opposite bearing.
        /// </summary>
        public void RhumbDestination(ref Coordinate from, double bearingInDegrees, double distanceInMeters, out Coordinate to)
        {
            double latitudeRadian = from.Latitude * (Math.PI / 180.0);
            double longitudeRadian = from.Longitude * (Math.PI / 180.0);

            double bearingInRadians = bearingInDegrees * Math.PI / 180.0;
            double angularDistance = distanceInMeters / SemiMajorAxis;
            double rotation = angularDistance * Math.Cos(bearingInRadians);

            to.Latitude = (latitudeRadian + rotation) * (180.0 / Math.PI);
            to.Longitude = (longitudeRadian + angularDistance * Math.Sin(bearingInRadians) / Math.Cos(latitudeRadian + rotation / 2.0)) * (180.0 / Math.PI);

            // The move is purely horizontal, so both vertical fields are copied unchanged.
            to.Altitude = from.Altitude;
            to.Height = from.Height;
        }

        /// <summary>
        /// Approximates the offset from `from` to `to` in metres: x is east (longitude difference
        /// times the cosine of the mean latitude, times a), y is north and z is the Altitude
        /// difference. This roughly reverses RhumbDestination. Example: from (0, 0) to (1, 0) gives
        /// y ≈ 111319.49 and x = 0. Longitudes are not wrapped, so a pair on either side of ±180
        /// produces a nearly full-circle x.
        /// </summary>
        public void RhumbVector(ref Coordinate from, ref Coordinate to, out Vector3D result)
        {
            double latitudeRadian = (to.Latitude - from.Latitude) * (Math.PI / 180.0);
            double longitudeRadian = (to.Longitude - from.Longitude) * (Math.PI / 180.0);
            double meanLatitude = (to.Latitude + from.Latitude) * 0.5 * (Math.PI / 180.0);
            result.x = (longitudeRadian * Math.Cos(meanLatitude)) * SemiMajorAxis;
            result.y = latitudeRadian * SemiMajorAxis;
            result.z = (to.Altitude - from.Altitude);
        }

        /// <summary>
        /// Same formula as RhumbVector, narrowed to float for the XNA Vector3. With about seven
        /// significant digits, offsets of 100 km keep roughly centimetre resolution.
        /// </summary>
        public void RhumbVector3(ref Coordinate from, ref Coordinate to, out Microsoft.Xna.Framework.Vector3 result)
        {
            double latitudeRadian = (to.Latitude - from.Latitude) * (Math.PI / 180.0);
            double longitudeRadian = (to.Longitude - from.Longitude) * (Math.PI / 180.0);
            double meanLatitude = (to.Latitude + from.Latitude) * 0.5 * (Math.PI / 180.0);
            result.X = (float)((longitudeRadian * Math.Cos(meanLatitude)) * SemiMajorAxis);
            result.Y = (float)(latitudeRadian * SemiMajorAxis);
            result.Z = (float)(to.Altitude - from.Altitude);
        }

        /// <summary>
        /// For each point, takes the rhumb direction toward the next point and places a left edge
        /// point (bearing - 90) at index 2i and a right edge point (bearing + 90) at index 2i+1,
        /// each half the width away. widenedPath must hold 2 × path.Length entries. The last point
        /// has no successor, so it reuses the previous segment's direction. A one-point path keeps
        /// the zero default vector, so its bearing is 0 and its edges lie due west and due east.
        /// </summary>
        public void Widen(Coordinate[] path, double widthInMeters, Coordinate[] widenedPath)
        {
            Vector3D tngnt = default(Vector3D);

            for (int i = 0; i < path.Length; ++i)
            {
                if (i != path.Length - 1)
                {
                    RhumbVector(ref path[i], ref path[i + 1], out tngnt);
                }

                // The east component is passed first to atan2, which turns the vector into a
                // compass bearing clockwise from north. Example: an east-pointing vector (1, 0)
                // gives 90 degrees, and a north-pointing vector (0, 1) gives 0.
                double bearing = Math.Atan2(tngnt.x, tngnt.y) * 180.0 / Math.PI;
                RhumbDestination(ref path[i], bearing - 90.0, widthInMeters * 0.5, out widenedPath[2 * i]);
                RhumbDestination(ref path[i], bearing + 90.0, widthInMeters * 0.5, out widenedPath[2 * i + 1]);
            }
        }

        /// <summary>
        /// Shifts each point perpendicular to its outgoing segment by offsetInMeters: a positive
        /// value goes right (bearing + 90) and a negative value goes left. The last point reuses
        /// the previous direction, as in Widen. offsetPath must be at least as long as path.
        /// </summary>
        public void Offset(Coordinate[] path, double offsetInMeters, Coordinate[] offsetPath)
        {
            Vector3D tngnt = default(Vector3D);

            for (int i = 0; i < path.Length; ++i)
            {
                if (i != path.Length - 1)
                {
                    RhumbVector(ref path[i], ref path[i + 1], out tngnt);
                }

                double bearing = Math.Atan2(tngnt.x, tngnt.y) * 180.0 / Math.PI;
                RhumbDestination(ref path[i], bearing + 90.0, offsetInMeters, out offsetPath[i]);
            }
        }

    }
}
