/*
 * Attribute that records a Type and may be applied more than once to any kind of target.
 */
using System;

namespace Alvatec.Framework.Utils {
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public class ValueConverterAttribute : Attribute
	{
		public ValueConverterAttribute(Type type)
		{
			this.Type = type;
		}

		public Type Type { get; set; }
	}
}
