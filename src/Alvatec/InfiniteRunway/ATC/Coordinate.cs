/*
 * Stores a geographic position as latitude and longitude in degrees, plus an altitude, and keeps a
 * float copy of each angle in radians. The Latitude and Longitude setters reject out-of-range
 * angles and refresh the cached radians. The constructors write the fields directly and skip those
 * checks. Equality compares the degree values and altitude exactly.
 */
using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Both the protobuf and data-contract serializers read and write the three annotated members,
    /// so the private radian fields are never serialized.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public struct Coordinate : IEquatable<Coordinate>
    {
        private double latitude;
        private double longitude;

        /// <summary>
        /// Deserialization assigns through this setter, so a stored latitude past ±90 throws while
        /// loading.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public double Latitude
        {
            get { return latitude; }
            set
            {
                // The bounds are inclusive: 90 and -90 are accepted, and 90.5 throws.
                if (Math.Abs(value) > 90)
                    throw new ArgumentOutOfRangeException("Value must be between -90,90");
                latitude = value;
                // Example: 45 degrees becomes 45 × π/180 ≈ 0.7854 radians, narrowed to float, so
                // the cached value keeps only float precision.
                latitudeInRadians = (float)(latitude * (Math.PI / 180));
            }
        }

        [ProtoMember(2)]
        [DataMember]
        public double Longitude
        {
            get { return longitude; }
            set
            {
                if (Math.Abs(value) > 180)
                    throw new ArgumentOutOfRangeException("Value must be between -180,180");
                longitude = value;
                longitudeInRadians = (float)(longitude * (Math.PI / 180));
            }
        }

        /// <summary>
        /// Altitude is a plain field with no range check, serialized as member 3.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public double Altitude;

        [IgnoreDataMember]
        public static readonly Coordinate Unknown = new Coordinate();

        /// <summary>
        /// These are derived from the degree fields and are kept in step by the setters and the
        /// constructors.
        /// </summary>
        private float latitudeInRadians;
        private float longitudeInRadians;

        private static double radius = 6372.795477598;

        /// <summary>
        /// Longitude comes first and latitude second. Both are stored without the setters' range
        /// checks.
        /// </summary>
        public Coordinate(double longitude, double latitude, double altitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
            latitudeInRadians = (float)(latitude * (Math.PI / 180));
            longitudeInRadians = (float)(longitude * (Math.PI / 180));
            Altitude = altitude;
        }

        /// <summary>
        /// Works like the three-argument form with the altitude set to 0.
        /// </summary>
        public Coordinate(double longitude, double latitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
            latitudeInRadians = (float)(latitude * (Math.PI / 180));
            longitudeInRadians = (float)(longitude * (Math.PI / 180));
            Altitude = 0;
        }

        public static void Distance(ref Coordinate start, ref Coordinate end, out double result)
        {
            result = 0;
        }

        public static void Bearing(ref Coordinate start, ref Coordinate end, out double result)
        {
            result = 0;
        }

        public bool Equals(Coordinate other)
        {
            // Compares exact double values, so 10.0 and 10.0000001 count as different. The cached
            // radians are not compared.
            return latitude == other.latitude && longitude == other.longitude && Altitude == other.Altitude;
        }
    }
}
