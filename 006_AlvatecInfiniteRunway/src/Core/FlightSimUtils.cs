using System;
using System.Runtime.CompilerServices;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
	/// <summary>
	/// Shared conversion constants; the setter writes a static field, so a change affects every
	/// instance.
	/// </summary>
	public class FlightSimUtils
	{
		public static FlightSimUtils Instance = null;

		public double OneNauticalMileInFeet
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_OneNauticalMileInFeet = value;
			}
		}

		private static double _OneNauticalMileInFeet = 6076.12;

		public static float ConvertFeetToMeters(float feet)
		{
			return feet * 0.3048f;
		}

		public static double ConvertFeetToMeters(double feet)
		{
			return feet * 0.3048;
		}

		public static float ConvertNauticalMilesToMeters(float nauticalMiles)
		{
			return nauticalMiles * 1852.0f;
		}

		/// <summary>
		/// Great-circle distance in nautical miles.
		/// </summary>
		public static double DistanceBetweenCoordinates(Coordinate from, Coordinate to)
		{
			return Datum.Wgs84.Distance(ref from, ref to) / 1852.0;
		}

		/// <summary>
		/// Initial great-circle bearing from one point to the other, in degrees 0..360 clockwise from
		/// true north.
		/// </summary>
		public static float GetBearing(Coordinate from, Coordinate to)
		{
			double bearing = Geodesy.Bearing(MathHelperD.ToRadians(from.Latitude), MathHelperD.ToRadians(from.Longitude),
				MathHelperD.ToRadians(to.Latitude), MathHelperD.ToRadians(to.Longitude));
			return (float)((bearing + 360.0) % 360.0);
		}
	}
}
