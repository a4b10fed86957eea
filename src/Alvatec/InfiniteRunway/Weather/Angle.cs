/*
 * Declares small WxBase subclasses that only choose unit labels and conversion tables. Two of them
 * also change how a value is shown as text. Direction shows "VAR" for negative degrees.
 * Precipitation maps the value -1 to "Trace" through the base lookup table, shows nothing else
 * from Text, and adds a unit only when the value is non-negative.
 */
using System;

namespace Alvatec.InfiniteRunway.Weather
{
    // Angle - Can NOT be derived to avoid duplicate code -> since default is value
    [Serializable]	// Need for xml serialization
    public class Angle : WxBase
    {
        private static string[] unitStr = { " degrees" };
        private static string[] fmtArray = { "j", "%s" };

        /// <summary>
        /// A null delegate for the only unit means WxBase.IsNumber reports false for an Angle.
        /// </summary>
        private static Conversion[] cnvDelegates = { null };

        public Angle() : base(unitStr, cnvDelegates)
        {
            FormatArray = fmtArray;
        }

        public enum Units { Degrees };
        /// <summary>
        /// The value is stored with unit index 0; there is no getter.
        /// </summary>
        public double Degrees { set { SetValue(value, (int)Units.Degrees); } }
    }

    // Direction(360) - Can NOT be derived to avoid duplicate code
    [Serializable]	// Need for xml serialization
    public class Direction : WxBase
    {
        private static string[] unitStr = { " degrees" };
        private static string[] fmtArray = { "j", "%s" };
        private static string[] dir4P = { "N", "E", "S", "W", "VAR" };
        private static string[] dir8P = { "N", "NE", "E", "SE", "S", "SW", "W", "NW", "VAR" };
        private static string[] dir16P = { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW", "VAR" };

        private static Conversion[] cnvDelegates = { null };

        public Direction() : base(unitStr, cnvDelegates)
        {
            FormatArray = fmtArray;
        }

        public enum Units { Degrees };
        public double Degrees { get { return m_value; } set { SetValue(value, (int)Units.Degrees); } }
        public override string Text
        {
            get
            {
                // Before reading, this writes "VAR" into the base lookup under the current value
                // through the base Text setter. The entry stays for that number, and the base
                // getter then finds it.
                if (m_value < 0) base.Text = "VAR";
                return base.Text;
            }
        }

    }

    [Serializable]	// Need for xml serialization
    public class Precipitation : SDistance
    {
        public const double Trace = -1.0; // Trace for precipitation

        public Precipitation()
        {
            // Registers the lookup text for -1, so the base Text getter returns "Trace" instead of
            // a number for that value.
            SetLookup(Trace, "Trace");
        }

        public override string Text
        {
            get
            {
                // Only negative values produce text here. For -1 this is the "Trace" lookup; other
                // negative values go through the base formatting. Non-negative amounts return an
                // empty string.
                if (m_value < 0.0)
                    return base.Text;
                else
                    return "";
            }
        }

        public override string TextandUnit
        {
            get
            {
                // A negative value is shown without a unit, so "Trace" never gets an amount unit
                // appended.
                if (m_value < 0.0)
                    return base.Text;
                else
                    return base.TextandUnit;
            }
        }
    }

    [Serializable]	// Need for xml serialization
    public class Humidity : Percent
    {
        public Humidity()
        {
        }
    }
}
