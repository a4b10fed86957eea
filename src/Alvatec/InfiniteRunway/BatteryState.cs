/*
 * Holds battery voltage, current and charge level, and ToString truncates Level, so 87.9 shows as
 * 87%.
 */
namespace Alvatec.InfiniteRunway
{
	public class BatteryState
	{
		public float Voltage { get; set; }
		public float Amps { get; set; }
		public float Level { get; set; }

		public override string ToString()
		{
			return string.Format("Voltage: {0:#0.0}v, Amps: {1:#0.00}A, Level: {2}%", Voltage, Amps, (int)Level);
		}
	}
}
