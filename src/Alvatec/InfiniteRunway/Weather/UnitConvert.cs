/*
 * Converts weather values between units, each by a fixed factor or offset. Every method takes
 * toUnit but none reads it.
 */
namespace Alvatec.InfiniteRunway.Weather
{
    /// <summary>
    /// Unit conversions named From2To; toUnit is the index of the target unit in the caller's list.
    /// </summary>
    public static class UnitConvert
    {
        public static double M2Km(double val, int toUnit) { return val * 0.001; }
        public static double M2Ft(double val, int toUnit) { return val / 0.3048; }
        public static double M2Ml(double val, int toUnit) { return val / 1609.344; }
        public static double M2Nu(double val, int toUnit) { return val / 1852.0; }
        public static double Ms2Kmh(double val, int toUnit) { return val * 3.6; }
        /// <summary>
        /// 10 m/s is 36000 m per hour; divided by 1609.344 m per mile, that gives about 22.37 mph.
        /// </summary>
        public static double Ms2Mph(double val, int toUnit) { return val * 3600.0 / 1609.344; }
        public static double Ms2Kn(double val, int toUnit) { return val * 3600.0 / 1852.0; }
        /// <summary>
        /// 20 °C gives 20 × 9 / 5 + 32 = 68 °F.
        /// </summary>
        public static double C2F(double val, int toUnit) { return val * 9.0 / 5.0 + 32.0; }
        public static double F2C(double val, int toUnit) { return (val - 32.0) * 5.0 / 9.0; }
        /// <summary>
        /// Adds the local zone's offset from UTC, in seconds, as it stands at the call rather than
        /// at the time val refers to.
        /// </summary>
        public static double G2L(double val, int toUnit) { return val + System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow).TotalSeconds; }
        public static double I2M(double val, int toUnit) { return val * 25.4; }
        public static double I2C(double val, int toUnit) { return val * 2.54; }
        public static double Mb2A(double val, int toUnit) { return val / 1013.25; }
        public static double Mb2H(double val, int toUnit) { return val / 33.863886; }
    }
}
