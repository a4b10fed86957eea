/*
 * Attribute holding a minimum, a maximum and a step size, allowed once on any kind of target.
 */
using System;

namespace Alvatec.Framework.Utils {
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
	public class PropertySettingsAttribute : Attribute
	{
		/// <summary>
		/// Increment defaults to 0.1; the values are stored as given, with no check that min is
		/// below max.
		/// </summary>
		public PropertySettingsAttribute(float min, float max, float increment = 0.1f)
		{
			this.Increment = increment;
			this.Min = min;
			this.Max = max;
		}

		public float Increment { get; }
		public float Min { get; }
		public float Max { get; }
	}
}
