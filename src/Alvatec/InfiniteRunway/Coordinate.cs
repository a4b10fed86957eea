/*
 * A geographic position in degrees plus altitude that protobuf-net can serialize. It converts to
 * and from XNA vectors, where Y holds altitude and Z holds latitude. Distance uses the WGS84
 * datum, while bearing and cube-face conversion pass radians to the Geodesy helpers. Equality and
 * hashing ignore altitude.
 */
using System;
using ProtoBuf;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	[ProtoContract]
	public struct Coordinate : IEquatable<Coordinate>
	{
		/// <summary>
		/// Double.Equals treats NaN as equal to NaN, so Unknown == Unknown is true, although
		/// comparing a field with double.NaN using == is false.
		/// </summary>
		public static readonly Coordinate Unknown = new Coordinate( double.NaN, double.NaN, double.NaN );

		[ProtoMember (1)]
		public double Latitude;
		[ProtoMember (2)]
		public double Longitude;
		[ProtoMember (3)]
		public double Altitude;

		/// <summary>
		/// Longitude comes first, which is the reverse of the field order.
		/// </summary>
		public Coordinate (double longitude, double latitude, double altitude)
		{
			Latitude = latitude;
			Longitude = longitude;
			Altitude = altitude;
		}

		public Coordinate(double longitude, double latitude)
			: this(longitude, latitude, 0.0f) {}

		/// <summary>
		/// X becomes longitude, Z latitude and Y altitude; ToVector3 maps them back, after
		/// narrowing to float.
		/// </summary>
		public Coordinate (Vector3 v)
			: this (v.X, v.Z, v.Y)
		{
		}

		public override string ToString ()
		{
			// Prints absolute values with a hemisphere letter, so a latitude of -33.5 appears as
			// "33.5 S".
			return string.Format ("{0} {1}, {2} {3}",
				Math.Abs (Latitude), (Latitude >= 0.0f) ? "N" : "S", Math.Abs (Longitude), (Longitude >= 0.0f) ? "E" : "W");
		}

		public string ToShortString()
		{
			// Rounds to four decimals, so 12.345678 shows as "12.3457".
			return string.Format ("{0:#0.0000} {1}, {2:#0.0000} {3}",
				Latitude, (Latitude >= 0.0f) ? "N" : "S", Longitude, (Longitude >= 0.0f) ? "E" : "W");
		}

		public override int GetHashCode () 
		{
			// Altitude is left out so that hashing agrees with Equals.
			return Longitude.GetHashCode () ^ Latitude.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is Coordinate && Equals((Alvatec.InfiniteRunway.Coordinate)obj);
		}

		public bool Equals (Coordinate other)
		{
			return Latitude.Equals (other.Latitude) && Longitude.Equals (other.Longitude);
		}

		public double LatitudeRad { get { return Alvatec.Framework.MathHelperD.ToRadians(Latitude); } }

		public double LongitudeRad { get { return Alvatec.Framework.MathHelperD.ToRadians(Longitude); } }

		/// <summary>
		/// x the longitude, y the latitude.
		/// </summary>
		public Vector2 AsVector2 { get { return new Vector2((float)Longitude, (float)Latitude); } }

		/// <summary>
		/// Takes latitude first, unlike the constructors, and sets altitude to 0.
		/// </summary>
		public static Coordinate FromRad(double latitudeRad, double longitudeRad)
		{
			return new Coordinate(Alvatec.Framework.MathHelperD.ToDegrees(longitudeRad), Alvatec.Framework.MathHelperD.ToDegrees(latitudeRad));
		}

		/// <summary>
		/// Great-circle distance in metres.
		/// </summary>
		public static double Distance(Coordinate start, Coordinate end)
		{
			return Datum.Wgs84.Distance(ref start, ref end);
		}

		/// <summary>
		/// Great-circle distance in metres between two positions given in degrees.
		/// </summary>
		public static double Distance(double latitude1, double longitude1, double latitude2, double longitude2)
		{
			return Distance(new Coordinate(longitude1, latitude1), new Coordinate(longitude2, latitude2));
		}

		/// <summary>
		/// Initial great-circle bearing in degrees, 0 to 360 clockwise from north.
		/// </summary>
		public static void Bearing(ref Coordinate start, ref Coordinate end, out double result)
		{
			// Adding 360 and then taking the remainder maps a negative bearing into the 0 to 360
			// range, so -90 becomes 270.
			result = (Framework.Geodesy.Bearing(Framework.MathHelperD.ToRadians(start.Latitude), Framework.MathHelperD.ToRadians(start.Longitude),
				Framework.MathHelperD.ToRadians(end.Latitude), Framework.MathHelperD.ToRadians(end.Longitude)) + 360) % 360;
		}

		public Vector3 ToVector3()
		{
			return new Vector3 ((float)Longitude, (float)Altitude, (float)Latitude);
		}

		/// <summary>
		/// Cube-face position: X and Y are the face's U and V, Z the face number.
		/// </summary>
		public Alvatec.Framework.Vector3D ToUV()
		{
			int face;
			double u, v;
			Alvatec.Framework.Geodesy.LatlonToCubeface(Alvatec.Framework.MathHelperD.ToRadians(Latitude), Alvatec.Framework.MathHelperD.ToRadians(Longitude), out face, out u, out v);
			return new Alvatec.Framework.Vector3D(u, v, face);
		}

		public static bool operator ==(Coordinate lhs, Coordinate rhs)
		{
			return lhs.Equals(rhs);
		}

		public static bool operator !=(Coordinate lhs, Coordinate rhs)
		{
			return !lhs.Equals(rhs);
		}
	}
}
