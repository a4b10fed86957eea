/*
 * Adds display rules on top of distance, speed and direction values. Visibility puts "< " or "> "
 * before its base Text according to its comparison mode. WindSpeed and WindDir can take a special
 * string that replaces their numeric Text and TextandUnit. The same string is also stored as the
 * base no-data text, which the base uses when formatting throws.
 */
using System;

namespace Alvatec.InfiniteRunway.Weather
{

    [Serializable]	// Need for xml serialization
    public class Visibility : LDistance
    {
        public enum How { LessThan, Exact, GreaterThan };

        public Visibility()
        {
        }

        /// <summary>
        /// The default is Exact, so a Visibility shows no prefix until HowTo is set.
        /// </summary>
        How m_how = How.Exact;
        public How HowTo { set { m_how = value; } }

        public override string Text
        {
            get
            {
                // Example: with HowTo set to LessThan and a base text of "1600", this returns "<
                // 1600". TextandUnit is not overridden and carries no prefix.
                if (m_how == How.LessThan)
                    return "< " + base.Text;
                else if (m_how == How.GreaterThan)
                    return "> " + base.Text;
                else
                    return base.Text;
            }
        }
    }


    // Wind - Wind Speed - Can NOT be derived to avoid duplicate code -> since default is value	
    [Serializable]	// Need for xml serialization
    public class WindSpeed : Speed
    {
        private string m_special;

        public WindSpeed()
        {
        }

        /// <summary>
        /// The chained assignment stores the same string as both the override and the base NoData
        /// text. Setting null removes the override.
        /// </summary>
        public string Special { set { base.NoData = m_special = value; } }

        public override string Text
        {
            get
            {
                // Any non-null special string wins over the number, including an empty string.
                if (m_special != null)
                    return m_special;
                else
                    return base.Text;
            }
        }

        public override string TextandUnit
        {
            get
            {
                if (m_special != null)
                    return m_special;
                else
                    return base.TextandUnit;
            }
        }
    }

    // Wind - Wind Direction - Can NOT be derived to avoid duplicate code -> since default is value	
    [Serializable]	// Need for xml serialization
    public class WindDir : Direction
    {
        private string m_special;

        public WindDir()
        {
        }

        public string Special { set { base.NoData = m_special = value; } }

        public override string Text
        {
            get
            {
                // The special string is checked first, so Direction's "VAR" handling for negative
                // degrees applies only when no special string is set.
                if (m_special != null)
                    return m_special;
                else
                    return base.Text;
            }
        }

        public override string TextandUnit
        {
            get
            {
                if (m_special != null)
                    return m_special;
                else
                    return base.TextandUnit;
            }
        }
    }
}
