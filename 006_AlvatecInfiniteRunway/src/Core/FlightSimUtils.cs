using System.Runtime.CompilerServices;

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
	}
}
