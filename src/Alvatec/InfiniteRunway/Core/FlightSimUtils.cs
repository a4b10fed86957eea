/*
 * Static helpers for flight-simulation unit conversions, heading conversion between true and
 * magnetic, and great-circle distance and bearing. The conversions are pure multiplications or
 * divisions by fixed factors. The magnetic helpers without a variation argument read the shared
 * static MagneticVariation, so they depend on that field being kept current. Results are narrowed
 * to float wherever the signature returns float.
 */
using System;
using System.Runtime.CompilerServices;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
	public class FlightSimUtils
	{
		public static FlightSimUtils Instance = null;

		/// <summary>
		/// The instance setter writes a static field, so a value set through any instance applies
		/// to all of them.
		/// </summary>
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

		public static float ConvertMetersToFeet(float meters)
		{
			return meters / 0.3048f;
		}

		public static double ConvertMetersToFeet(double meters)
		{
			return meters / 0.3048;
		}

		public static float ConvertMetersToNauticalMiles(float meters)
		{
			return meters / 1852.0f;
		}

		public static float ConvertMetersToMiles(float meters)
		{
			return meters / 1609.344f;
		}

		public static float ConvertMetersPerSecToKnots(float metersPerSecond)
		{
			return metersPerSecond * 1.94384449f;
		}

		public static float ConvertKnotsToMetersPerSecond(float knots)
		{
			return knots * 0.514444444f;
		}

		public static float ConvertMetersPerSecToFeetPerMinutes(float metersPerSecond)
		{
			return metersPerSecond * 196.850394f;
		}

		public static float ConvertMetersPerSecondToMPH(float metersPerSecond)
		{
			return metersPerSecond * 2.23693629f;
		}

		public static float ConvertKgsToLbs(float kilograms)
		{
			return kilograms * 2.20462262f;
		}

		/// <summary>
		/// US gallons of avgas (100LL), at 6 lb a gallon.
		/// </summary>
		public static float Convert100LLKgsToGal(float kilograms)
		{
			return kilograms * 2.20462262f / 6.0f;
		}

		public static float CelciusToKelvin(float celcius)
		{
			return celcius + 273.15f;
		}

		public static float KelvinToCelcius(float kelvin)
		{
			return kelvin - 273.15f;
		}

		public static float CelciusToFahrenheit(float celcius)
		{
			return celcius * 9.0f / 5.0f + 32.0f;
		}

		/// <summary>
		/// Magnetic variation in degrees, east positive, at the user aircraft; the simulation keeps
		/// it up to date.
		/// </summary>
		public static float MagneticVariation;

		/// <summary>
		/// Degrees in, degrees 0..360 out.
		/// </summary>
		public static float ConvertTrueToMagneticHeading(float trueHeading, double magneticVariation)
		{
			// Adding 360 before the second modulo folds negative results back into range, e.g.
			// true 5 with variation 10 gives -5, then 355, then 355.
			return (float)(((trueHeading - magneticVariation) % 360.0 + 360.0) % 360.0);
		}

		public static float ConvertTrueToMagneticHeading(float trueHeading)
		{
			return ConvertTrueToMagneticHeading(trueHeading, MagneticVariation);
		}

		public static float ConvertMagneticHeadingToTrue(float magneticHeading)
		{
			// Reuses the true-to-magnetic formula with the variation negated, e.g. magnetic 355
			// with variation 10 east gives 365, folded to 5.
			return ConvertTrueToMagneticHeading(magneticHeading, -MagneticVariation);
		}

		/// <summary>
		/// Great-circle distance in nautical miles.
		/// </summary>
		public static double DistanceBetweenCoordinates(Coordinate from, Coordinate to)
		{
			// 1852 is the number of meters in a nautical mile, matching
			// ConvertNauticalMilesToMeters.
			return Datum.Wgs84.Distance(ref from, ref to) / 1852.0;
		}

		/// <summary>
		/// Initial great-circle bearing from one point to the other, in degrees 0..360 clockwise from
		/// true north.
		/// </summary>
		public static float GetBearing(Coordinate from, Coordinate to)
		{
			// All four angles go to Geodesy.Bearing in radians.
			double bearing = Geodesy.Bearing(MathHelperD.ToRadians(from.Latitude), MathHelperD.ToRadians(from.Longitude),
				MathHelperD.ToRadians(to.Latitude), MathHelperD.ToRadians(to.Longitude));
			// Adding 360 before the modulo maps a negative result into 0..360, e.g. -90 becomes
			// 270.
			return (float)((bearing + 360.0) % 360.0);
		}
	}
}
