using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Interface that provides for converting a notification value to a display-friendly format</summary>
    public interface IAlvatecValueConverter
    {
        /// <summary>Convert a value</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>Convert a value back to the original type</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
