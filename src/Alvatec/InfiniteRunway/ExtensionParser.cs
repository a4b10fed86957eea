using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Reads a binding's settings from markup such as "{Binding Text, Mode=TwoWay,
    /// Converter=ToUpper}": the mode (one way when not given) and, for text, the converter.
    /// </summary>
    public static class ExtensionParser
    {
        public static object ParseExtensionParameters(string value, Type type)
        {
            var mode = BindingModes.OneWay;
            string converter = null;
            foreach (string part in XamlPropertyParser.ExtractArguments(value).Split(','))
            {
                string[] pair = part.Split('=');
                if (pair.Length != 2)
                    continue;
                if (pair[0].Trim() == "Mode")
                    Enum.TryParse(pair[1].Trim(), out mode);
                else if (pair[0].Trim() == "Converter")
                    converter = pair[1].Trim();
            }
            if (type == typeof(string))
                return new KeyValuePair<BindingModes, string>(mode, converter);
            return mode;
        }
    }
}
