/*
 * WxBase is the shared engine for the weather values. It keeps a raw number and a unit index into
 * two parallel arrays, one of unit labels and one of conversion delegates, both supplied by each
 * subclass. It also holds an optional format string, a no-data text and a lookup table of fixed
 * texts for exact values. Text and TextandUnit first check the lookup, then format through
 * DataBase.GetString, and fall back to the no-data text if anything throws. WxTime, WxTimeSpan and
 * WxString specialize this: respectively, what counts as a number, a seconds-to-duration display,
 * and plain stored text.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Weather
{
    // Time - Can NOT be derived to avoid duplicate code
    [Serializable]	// Need for xml serialization
    public class WxTime : WxBase
    {
        private static string[] tmUnitStrs = { " GMT", " local" };
        private static Conversion[] tmCnvDelegates = { null, new Conversion(UnitConvert.G2L) };
        private static string[] defFmtStrs = { "D12:30", "K" };

        public WxTime() : base(tmUnitStrs, tmCnvDelegates)
        {
            FormatArray = defFmtStrs;
        }

        public enum Units { Gmt, Local };

        /// <summary>
        /// This ignores the delegate table: only the GMT unit counts as a number, even though local
        /// time is the unit that has a conversion delegate.
        /// </summary>
        public override bool IsNumber { get { return (m_unit == (int)Units.Gmt); } }
    }

    // TimeSpan - Can NOT be derived to avoid duplicate code
    [Serializable]	// Need for xml serialization
    public class WxTimeSpan : WxBase
    {
        private static string[] tmUnitStrs = { "" };
        private static Conversion[] tmCnvDelegates = { null };
        private static string[] defFmtStrs = { "D10:12:23:34", "DL1:i/day:j:K(:02)" };

        public WxTimeSpan() : base(tmUnitStrs, tmCnvDelegates)
        {
            FormatArray = defFmtStrs;
        }

        public enum Units { Default };

        public override string Text
        {
            get
            {
                try
                {
                    // Treats the value as seconds, converting it first only if the current unit
                    // has a delegate. Example: 90061 seconds is 1 day, 1 hour, 1 minute and 1
                    // second.
                    double value = (m_cnvDelegates[m_unit] == null) ? m_value : m_cnvDelegates[m_unit](m_value, m_unit);
                    TimeSpan tm = TimeSpan.FromSeconds(value);
                    // Durations of at least one day use the second format entry and shorter ones
                    // use the first. In the example above, Days is 1, so index 1 is chosen.
                    string key = m_fmtArray[(tm.Days > 0) ? 1 : 0];

                    return BuildTime.ToText(tm, key);
                }
                catch
                {
                    // Any failure returns null, including TimeSpan.FromSeconds throwing on NaN or
                    // on values beyond its range, and a unit index outside the delegate array.
                    return null;
                }
            }
        }
    }


    // Multi-Purpose - Can NOT be derived to avoid duplicate code
    [Serializable]	// Need for xml serialization
    public class WxBase
    {
        /// <summary>
        /// These are stored by reference, so all instances of a subclass share that subclass's
        /// static arrays. Both arrays are indexed by m_unit and must have the same length.
        /// </summary>
        protected string[] m_unitStrs = null;
        protected Conversion[] m_cnvDelegates = null;

        // data
        protected double m_value = 0.0;
        protected int m_unit = 0;

        protected string m_noDataStr = null;
        protected string m_fmtStr = null;
        protected string[] m_fmtArray = null;
        /// <summary>
        /// Created on the first SetLookup call. It is keyed by exact double equality, so only the
        /// very value that was registered hits.
        /// </summary>
        protected Dictionary<double, string> m_lookup = null;

        public WxBase(string[] unitStrs, Conversion[] cnvDelegates)
        {
            m_unitStrs = unitStrs;
            m_cnvDelegates = cnvDelegates;
        }

        public void SetValue(double val, int unit)
        {
            // The value is kept in the unit it was given in; the unit's delegate converts it on request.
            m_value = val;
            m_unit = unit;
        }

        /// <summary>
        /// Matches labels case-insensitively and exactly, including any leading space. Example: on
        /// a Speed, " knots" gives index 4, while "knots" matches nothing and leaves the index at
        /// 5. IsPopulated then reports false, and IsNumber or UnitText throw
        /// IndexOutOfRangeException.
        /// </summary>
        public void SetValue(double val, string unitStr)
        {
            int unit = 0;
            foreach (string str in m_unitStrs)
            {
                if (String.Compare(str, unitStr, true) == 0) break;
                ++unit;
            }

            SetValue(val, unit);
        }

        /// <summary>
        /// Registering the same value again replaces its earlier text.
        /// </summary>
        public void SetLookup(double val, string text)
        {
            if (m_lookup == null) m_lookup = new Dictionary<double, string>();
            m_lookup[val] = text;
        }

        public string NoData { set { m_noDataStr = value; } }
        public string Format { set { m_fmtStr = value; } }
        public string[] FormatArray { set { m_fmtArray = value; } }

        /// <summary>
        /// The only check that the unit index points into the label array; an unmatched unit name
        /// leaves it false.
        /// </summary>
        public bool IsPopulated { get { return (m_unit >= 0) && (m_unit < m_unitStrs.Length); } }
        public virtual bool IsNumber { get { return (m_cnvDelegates[m_unit] != null); } }

        /// <summary>
        /// Changes only the unit index; the stored number is not converted.
        /// </summary>
        public int Unit { set { m_unit = value; } }
        public string[] UnitArray { get { return m_unitStrs; } }
        public string UnitText { get { return m_unitStrs[m_unit]; } }

        /// <summary>
        /// Keeps the current unit index, so setting a number never changes which label is shown.
        /// </summary>
        public virtual double Value { get { return m_value; } set { SetValue(value, m_unit); } }
        public virtual string Text
        {
            get
            {
                string text;
                // Fixed texts take priority over formatting: a value with a lookup entry always
                // returns that text.
                if (m_lookup != null && m_lookup.TryGetValue(m_value, out text))
                    return text;

                try
                {
                    string valStr = m_value.ToString();
                    return DataBase.GetString(m_fmtStr, valStr);
                }
                catch (Exception)
                {
                    return DataBase.GetString(m_fmtStr, m_noDataStr);
                }
            }
            // Attaches the text to the current number, so it reappears whenever the value equals
            // that number again.
            set
            {
                SetLookup(m_value, value);
            }
        }
        public virtual string TextandUnit
        {
            get
            {
                try
                {
                    string valStr = m_value.ToString();
                    // An out-of-range unit index throws here inside the try, so the result falls
                    // back to the no-data text.
                    string unitStr = m_unitStrs[m_unit];
                    return DataBase.GetString(m_fmtStr, valStr, unitStr);
                }
                catch (Exception)
                {
                    return DataBase.GetString(m_fmtStr, m_noDataStr);
                }
            }
        }
    }

    // Text - Can NOT be derived to avoid duplicate code
    [Serializable]	// Need for xml serialization
    public class WxString : WxBase
    {
        private static string[] defUnitStrs = { "" };
        private static string[] defFmtStrs = { "D%s", "%s" };
        private static Conversion[] defCnvDelegates = { null };

        private string m_text;

        public WxString() : base(defUnitStrs, defCnvDelegates)
        {
            FormatArray = defFmtStrs;
        }

        /// <summary>
        /// A WxString is never a number. Its text is kept apart from m_value and returned unchanged
        /// by both Text and TextandUnit, with no lookup, format or unit involved.
        /// </summary>
        public override bool IsNumber { get { return false; } }
        public override string Text { get { return m_text; } set { m_text = value; } }
        public override string TextandUnit { get { return m_text; } }
    }
}
