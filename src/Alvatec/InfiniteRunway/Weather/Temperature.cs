/*
 * Holds a temperature with index 0 for Fahrenheit and 1 for Celsius. Both units have a conversion
 * delegate, so IsNumber is true for either one.
 */
using System;

namespace Alvatec.InfiniteRunway.Weather
{
    [Serializable]	// Need for xml serialization
    public partial class Temperature : WxBase
    {
        private static string[] unitStr = { " degree Fahrenheit", " degree Celcius" };
        private static Conversion[] cnvDelegates = { new Conversion(UnitConvert.C2F), new Conversion(UnitConvert.F2C) };

        public Temperature() : base(unitStr, cnvDelegates)
        {
        }

        public enum Units { Farhrenheit, Celcius };
    }
}
