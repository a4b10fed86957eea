using System.Globalization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Reads the parts of layout markup values: "{Binding X, Mode=TwoWay}" has the arguments
    /// "X, Mode=TwoWay"; numbers are read with a dot as the decimal point.
    /// </summary>
    public static class XamlPropertyParser
    {
        public static string ExtractArguments(string value)
        {
            string inner = value.Trim().TrimStart('{').TrimEnd('}');
            int space = inner.IndexOf(' ');
            return space < 0 ? string.Empty : inner.Substring(space + 1).Trim();
        }

        public static string ExtractSubArguments(string name)
        {
            int space = name.IndexOf(' ');
            return space < 0 ? string.Empty : name.Substring(space + 1).Trim();
        }

        public static bool FloatTryParse(string value, out float result)
        {
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }
}
