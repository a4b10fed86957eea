/*
 * Holds airspeed, altitude and vertical speed, and ToString truncates each value toward zero, so
 * 99.9 shows as 99kts.
 */
namespace Alvatec.InfiniteRunway
{
	public class AirDataState
	{
		public float Airspeed { get; set; }
		public float Altitude { get; set; }
		public float VerticalSpeed { get; set; }


		public override string ToString()
		{
			return string.Format("Airspeed: {0}kts, Altitude: {1}ft, VS: {2}ft/min", (int)Airspeed, (int)Altitude, (int)VerticalSpeed);
		}
	}

}
