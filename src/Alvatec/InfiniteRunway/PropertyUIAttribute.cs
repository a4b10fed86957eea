/*
 * Converts property values to and from text: a Vector3 as three comma-separated numbers and a
 * string array as semicolon-separated items. A numeric Range and a property attribute sit
 * alongside the converters.
 */
using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using UIElement = Alvatec.InfiniteRunway.UIControl;
using Panel = Alvatec.InfiniteRunway.Grid;
namespace Alvatec.InfiniteRunway
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class PropertyUIAttribute : Attribute
    {
        public PropertyUIAttribute(Type type)
        {
        }

        public void Show(PropertyItemDataModel2 datamodel)
        {
        }
    }

    public class Vector3TypeConverter : TypeConverter
    {
        /// <summary>
        /// The Can methods accept every type; unsuitable input is caught in ConvertFrom instead,
        /// which then returns null.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            try
            {
                // A non-string value makes the Trim call throw, and the catch turns that into
                // null. Example: " 1.5f, 2,3 " gives (1.5, 2, 3); every 'f' is removed, not only a
                // trailing one.
                string[] parts = (value as string).Trim().Split(',');
                if (parts.Length == 3)
                {
                    // float.Parse uses the invariant culture here, not the culture argument, because
                    // commas separate the components; "1,5" splits into extra parts and the value is
                    // rejected.
                    return new Vector3(float.Parse(parts[0].Replace("f", "").Trim(), CultureInfo.InvariantCulture), float.Parse(parts[1].Replace("f", "").Trim(), CultureInfo.InvariantCulture), float.Parse(parts[2].Replace("f", "").Trim(), CultureInfo.InvariantCulture));
                }
            }
            catch (Exception) { }

            return null;
        }

        /// <summary>
        /// Writes x,y,z with no spaces or suffixes; this reads back through ConvertFrom only when
        /// the current culture uses '.' as decimal point.
        /// </summary>
        public static string ConvertToString(Vector3 vector)
        {
            return string.Format("{0},{1},{2}", vector.X, vector.Y, vector.Z);
        }
    }

    public class StringArrayTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            try
            {
                // Only the whole string is trimmed, so items keep their own spaces: "a; b;" gives
                // "a", " b" and an empty last item.
                return (value as string).Trim().Split(';');
            }
            catch (Exception) { }

            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            // value must be a string[], or the cast throws. Example: {"a","b"} builds "a;b;" and
            // TrimEnd gives "a;b". TrimEnd also strips the separators of trailing empty items, so
            // {"a",""} becomes "a".
            var strings = (string[])value;
            foreach (string s in strings)
            {
                sb.AppendFormat("{0};", s);
            }

            return sb.ToString().TrimEnd(';');
        }
    }

    public class Range
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public Range(double min, double max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Min is not checked against Max: Range(2,5).Total is 3, and Range(5,2).Total is -3.
        /// </summary>
        public double Total
        {
            get
            {
                return Max - Min;
            }
        }
    }
}
