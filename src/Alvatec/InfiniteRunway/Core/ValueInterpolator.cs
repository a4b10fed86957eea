/*
 * Holds a double current value, a target To and a Multiplier. Value reads and writes the current
 * value as a float.
 */
using System;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Core
{
	public class ValueInterpolator
	{
		public double CurrentValue { get; set; }

		public double To { get; set; }

		public double Multiplier { get; set; }

		/// <summary>
		/// The current value.
		/// </summary>
		public float Value
		{
			get { return (float)CurrentValue; }
			set { CurrentValue = value; }
		}

		private double _lastTime;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ValueInterpolator(double current, double to)
		{
			CurrentValue = current;
			To = to;
			// Records the construction time as UTC seconds in _lastTime.
			_lastTime = TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalSeconds;
		}
	}
}
