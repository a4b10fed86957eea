using System;

namespace Alvatec.InfiniteRunway.Weather
{
    // Speed - Can be derived to avoid duplicate code

    [Serializable]	// Need for xml serialization
    public class Speed : WxBase
    {
        /// <summary>
        /// Order must match the Units enum and cnvDelegates, since all three share one index.
        /// </summary>
        private static string[] unitStr = { " meters/s", " kilometers/h", " feet/s", " miles/h", " knots" };
        /// <summary>
        /// Index 0 is null, so metres per second is stored as given; the other entries convert on
        /// SetValue.
        /// </summary>
        private static Conversion[] cnvDelegates = { null, new Conversion(UnitConvert.Ms2Kmh), new Conversion(UnitConvert.M2Ft), new Conversion(UnitConvert.Ms2Mph), new Conversion(UnitConvert.Ms2Kn) };

        public Speed() : base(unitStr, cnvDelegates)
        {
        }

        public enum Units { MetersPerSecond, KmPerHour, FeetPerSecond, MilesPerHour, Knots };
    };

    // Distance - Can be derived to avoid duplicate code
    [Serializable]	// Need for xml serialization
    public class LDistance : WxBase
    {
        private static string[] unitStr = { " meters", " kilometers", " feet", " miles", " nautical miles" };

        private const double KmPerMeter = 0.001;
        private const double FeetPerMeter = 3.2808;
        private const double MilesPerMeter = 0.00062;
        private const double FeetPerMile = 5280.0;
        private const double MilesPerKm = 0.621;
        private const double MeterPerFeet = 0.304;
        private const double MilesPerNautical = 1.15077945;
        private const double KmPerNautical = 1.852;

        private static Conversion[] cnvDelegates = { null, new Conversion(UnitConvert.M2Km), new Conversion(UnitConvert.M2Ft), new Conversion(UnitConvert.M2Ml), new Conversion(UnitConvert.M2Nu) };

        public LDistance() : base(unitStr, cnvDelegates)
        {
        }

        public enum Units { Meter, Kilometer, Feet, Mile, NauticalMiles };
    }

    // Percentage - Can be derived to avoid duplicate code
    [Serializable]	// Need for xml serialization
    public class Percent : WxBase
    {
        private static string[] unitStr = { " percent" };
        private static Conversion[] cnvDelegates = { null };

        public Percent() : base(unitStr, cnvDelegates)
        {
        }

        public enum Units { Percent };
    }

    // Pressure - Can NOT be derived to avoid duplicate code
    [Serializable]	// Need for xml serialization
    public class Pressure : WxBase
    {
        private static string[] unitStr = { " inHg", " millibar", " atmosphere" };

        private const double mBPerInHg = 33.863886; // inch Hg to mB(millibar)
        private const double atmPerInHg = 0.033421; // inch Hg to atm(atmosphere)
        private const double mBPerAtm = 1013.25;	// atm(atmosphere) to mB(millibar)

        /// <summary>
        /// The first unit, inches of mercury, is stored without conversion.
        /// </summary>
        private static Conversion[] cnvDelegates = { null, new Conversion(H2Mb), new Conversion(H2A) };

        private static double H2Mb(double value, int toUnit)
        {
            return value * mBPerInHg;
        }

        private static double H2A(double value, int toUnit)
        {
            return value * atmPerInHg;
        }

        public Pressure() : base(unitStr, cnvDelegates)
        {
        }

        public enum Units { InchesHg, MilliBar, Atmosphere };
    }

    // Distance - Can be derived to avoid duplicate code
    [Serializable]	// Need for xml serialization
    public class SDistance : WxBase
    {
        private static string[] unitStr = { " inches", " millimeters", " centimeters" };
        private static Conversion[] cnvDelegates = { null, new Conversion(UnitConvert.I2M), new Conversion(UnitConvert.I2C) };

        public SDistance() : base(unitStr, cnvDelegates)
        {
        }

        public enum Units { Inches, Millimeters, Centimeters };
    }
}
