/*
 * Defines a two-way converter: Convert maps a value to targetType using an optional parameter and
 * culture, and ConvertBack maps it back.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway {
	public interface IAlvatecValueConverter {
		[MethodImpl(MethodImplOptions.NoInlining)]
		Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture);

		[MethodImpl(MethodImplOptions.NoInlining)]
		Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture);
	}
}
