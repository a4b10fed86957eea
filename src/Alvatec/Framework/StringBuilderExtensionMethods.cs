/*
 * Appends integers and doubles to a StringBuilder by writing digit characters straight into it,
 * using the current culture's group sizes, group separator, decimal separator, negative sign and
 * special-value symbols. The public append methods all funnel into a private AppendNumber overload
 * set. Signed values emit the sign and forward their magnitude, doubles split into a whole part
 * and a zero-padded fractional part, and the ulong overload writes the digits. Group sizes are
 * read once when the type initializes, while the other culture symbols are read on each call. The
 * file also provides a char search over a range and a per-character append of another
 * StringBuilder.
 */
using System;
using System.Globalization;
using System.Text;

namespace Alvatec.Framework
{
    public static class StringBuilderExtensionMethods
    {
        /// <summary>
        /// Captured once at type initialization, so a later change of CurrentCulture affects
        /// separators but not group sizes.
        /// </summary>
        static readonly int[] NumberGroupSizes = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSizes;

        /// <summary>
        /// Scans positions startIndex through startIndex + count - 1 and returns the first match or
        /// -1; positions outside the builder make the indexer throw, and a count of zero or less
        /// returns -1 at once.
        /// </summary>
        public static int IndexOf(this StringBuilder sb, char value, int startIndex, int count)
        {
            for (int i = startIndex; i < startIndex + count; ++i)
                if (sb[i] == value)
                    return i;
            return -1;
        }

        public static int IndexOf(this StringBuilder sb, char value, int startIndex)
        {
            return sb.IndexOf(value, startIndex, sb.Length - startIndex);
        }

        /// <summary>
        /// Works in two passes: the first counts output characters, digits plus one per group
        /// separator, and the second writes from the right end backwards. For 1234 with group size
        /// 3 the counter reaches -1 at the fourth digit, so 5 characters are reserved and filled as
        /// 1,234 using the culture's separator. precision is a minimum width padded with leading
        /// zeros, so 42 with precision 5 becomes 00042.
        /// </summary>
        static StringBuilder AppendNumber(this StringBuilder sb, ulong num, int precision, bool showNumberGroups)
        {
            int index = sb.Length;
            int digits = 0;
            ulong x = num;
            int t = 0;
            int separator = NumberGroupSizes[t];
            do
            {
                if (--separator < 0 & showNumberGroups)
                {
                    ++digits;
                    // Group sizes past the last entry reuse the last one.
                    separator = NumberGroupSizes[Math.Min(++t, NumberGroupSizes.Length - 1)];
                }
                x /= 10;
                ++digits;
            } while (x > 0);

            digits = Math.Max(digits, precision);

            // Reserves the counted width as zeros, so any position not overwritten below stays a
            // leading zero.
            sb.Append('0', digits);
            // index now points at the last reserved character, where the units digit goes.
            index = index + digits - 1;

            t = 0;
            separator = NumberGroupSizes[t];
            do
            {
                if (--separator < 0 & showNumberGroups)
                {
                    NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
                    sb[index--] = format.NumberGroupSeparator[0];
                    separator = NumberGroupSizes[Math.Min(++t, NumberGroupSizes.Length - 1)] - 1;
                }
                sb[index--] = (char)((int)'0' + num % 10);
                num /= 10;
            } while (num > 0);
            return sb;
        }

        static StringBuilder AppendNumber(this StringBuilder sb, long num, int precision, bool showNumberGroups)
        {
            if (num < 0)
            {
                NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
                sb.Append(format.NegativeSign);
                // The sign is already appended, so only the magnitude is passed on as a ulong.
                num = -num;
            }
            return AppendNumber(sb, (ulong)num, precision, showNumberGroups);
        }

        static StringBuilder AppendNumber(this StringBuilder sb, double num, int precision, bool showNumberGroups)
        {
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            if (double.IsPositiveInfinity(num))
            {
                sb.Append(format.PositiveInfinitySymbol);
                return sb;
            }
            if (double.IsNegativeInfinity(num))
            {
                sb.Append(format.NegativeInfinitySymbol);
                return sb;
            }
            if (double.IsNaN(num))
            {
                sb.Append(format.NaNSymbol);
                return sb;
            }

            // Rounding comes first so the sign test and the whole/fraction split see the value
            // that will be printed; Math.Round throws unless precision is between 0 and 15.
            num = Math.Round(num, precision, MidpointRounding.AwayFromZero);
            if (num < 0)
            {
                sb.Append(format.NegativeSign);
                num = -num;
            }
            // Values above uint.MaxValue fall back to the builder's own double formatting, with
            // the sign already written.
            if (num > uint.MaxValue) // just use a simple method
            {
                sb.Append(num);
                return sb;
            }

            var wholePart = (ulong)num;
            AppendNumber(sb, wholePart, 0, showNumberGroups);
            if (precision > 0)
            {
                sb.Append(format.NumberDecimalSeparator);
                // Scaling the fraction, adding 0.5 and truncating rounds it to the nearest integer
                // and absorbs binary error: for 2.05 at precision 2 the fraction is just under
                // 0.05, and scaled it is just under 5, which becomes 5 and prints as 05, giving
                // 2.05.
                double fractionalPart = Math.Abs(num - wholePart);
                for (int i = 0; i < precision; ++i)
                    fractionalPart *= 10;
                fractionalPart += 0.5;
                // Passing precision as the minimum width keeps the fraction's leading zeros; digit
                // grouping is always off for the fraction.
                AppendNumber(sb, (ulong)fractionalPart, precision, false);
            }
            return sb;
        }

        static StringBuilder AppendNumber(this StringBuilder sb, double num, bool showNumberGroups = false)
        {
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            return AppendNumber(sb, num, format.NumberDecimalDigits, showNumberGroups);
        }

        /// <summary>
        /// Fixed-point variants never group digits, while the Numeric variants below group with the
        /// culture's separator.
        /// </summary>
        public static StringBuilder AppendFixedPoint(this StringBuilder sb, double num, int precision)
        {
            return AppendNumber(sb, num, precision, false);
        }

        public static StringBuilder AppendFixedPoint(this StringBuilder sb, double num)
        {
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            return AppendNumber(sb, num, format.NumberDecimalDigits, false);
        }

        public static StringBuilder AppendFixedPoint(this StringBuilder sb, long num, int precision = 0)
        {
            return AppendNumber(sb, num, precision, false);
        }

        public static StringBuilder AppendFixedPoint(this StringBuilder sb, ulong num, int precision = 0)
        {
            return AppendNumber(sb, num, precision, false);
        }

        public static StringBuilder AppendNumeric(this StringBuilder sb, double num, int precision)
        {
            return AppendNumber(sb, num, precision, true);
        }

        public static StringBuilder AppendNumeric(this StringBuilder sb, double num)
        {
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            return AppendNumber(sb, num, format.NumberDecimalDigits, true);
        }

        public static StringBuilder AppendNumeric(this StringBuilder sb, long num)
        {
            return AppendNumber(sb, num, 0, true);
        }

        public static StringBuilder AppendNumeric(this StringBuilder sb, ulong num)
        {
            return AppendNumber(sb, num, 0, true);
        }

        /// <summary>
        /// digits is a minimum width filled with leading zeros, not a count of decimals.
        /// </summary>
        public static StringBuilder AppendDecimal(this StringBuilder sb, long num, int digits = 0, bool showNumberGroups = false)
        {
            return AppendNumber(sb, num, digits, showNumberGroups);
        }

        public static StringBuilder AppendDecimal(this StringBuilder sb, ulong num, int digits = 0)
        {
            return AppendNumber(sb, num, digits, false);
        }

        public static StringBuilder Append(this StringBuilder sb, StringBuilder sb2)
        {
            // Length is read before copying, so appending a builder to itself copies its contents
            // once instead of looping forever.
            int length = sb2.Length;
            sb.EnsureCapacity(sb.Length + length);
            for (int i = 0; i < length; ++i)
                sb.Append(sb2[i]);
            return sb;
        }
    }
}
