/*
 * Turns coded weather groups into readable English. Each Weather setter lowercases its code, maps
 * it through a switch to a phrase (an empty string when the code isn't listed) and stores that
 * phrase in a private field. Text then joins the non-empty phrases in a fixed order: proximity,
 * intensity, descriptor, precipitation, obscuration, other. Clouds instead qualifies a Height
 * distance with a How value. Both classes report through the TextandUnit override from WxString.
 */
using System;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;

using ProtoBuf;

namespace Alvatec.InfiniteRunway.Weather
{
    [Serializable]
    public class Weather : WxString
    {
        /// <summary>
        /// Returns Text when it has content and an empty string otherwise, so the result matches
        /// Text itself.
        /// </summary>
        public override string TextandUnit
        {
            get
            {
                if (Text.Length > 0)
                    return Text;
                else
                    return "";
            }
        }
        /// <summary>
        /// Rebuilds the phrase on every read. Every part except Other is followed by a space, so
        /// the result ends in a space unless Other matched. With Intensity "+" and Precipitation
        /// "SN", and the other setters given unlisted codes, it returns "Heavy Snow ".
        /// </summary>
        public string Text {
            get
            {
                StringBuilder sb = new StringBuilder();
                // All six phrase fields are read through Length, so every setter must have run
                // before Text is read; a field that was never assigned is null.
                if (m_proximity.Length > 0)
                {
                    sb.Append(m_proximity.ToString());
                    sb.Append(" ");
                }
                if (m_intensity.Length > 0)
                {
                    sb.Append(m_intensity.ToString());
                    sb.Append(" ");
                }
                if (m_descriptor.Length > 0)
                {
                    sb.Append(m_descriptor.ToString());
                    sb.Append(" ");
                }
                if (m_preciptiation.Length > 0)
                {
                    sb.Append(m_preciptiation.ToString());
                    sb.Append(" ");
                }
                if (m_obscruation.Length > 0)
                {
                    sb.Append(m_obscruation.ToString());
                    sb.Append(" ");
                }
                if (m_other.Length > 0)
                {
                    sb.Append(m_other.ToString());
                }
                return sb.ToString();
            }
        }
        string m_proximity;
        /// <summary>
        /// Only "vc", in any letter case, is recognized; any other value clears the proximity. Text
        /// then adds its own space after this phrase's trailing colon and space.
        /// </summary>
        public string Proximity
        {
            set
            {
                // ToLower is called on the value, so a null argument throws here instead of
                // clearing the field; the same holds for each string setter in this file.
                if (value.ToLower() == "vc")
                    m_proximity = "In Vicinity: ";
                else
                    m_proximity = "";
            }
        }
        string m_intensity;
        /// <summary>
        /// Maps "+" to Heavy, "-" to Light and "m" to Moderate. A blank or unlisted value clears
        /// the intensity, and Text then skips it.
        /// </summary>
        public string Intensity
        {
            set
            {
                switch (value.ToLower())
                {
                    case "+":
                        m_intensity = "Heavy";
                        break;
                    case "-":
                        m_intensity = "Light";
                        break;
                    case "m":
                        m_intensity = "Moderate";
                        break;
                    default:
                        m_intensity = "";
                        break;
                }
            }
        }
        string m_descriptor;
        string m_descriptorCode;
        /// <summary>
        /// Keeps the raw code as well as the phrase, so the getter returns exactly what was
        /// assigned (such as "SH") while Text shows "Shower".
        /// </summary>
        public string Descriptor
        {
            get { return m_descriptorCode; }
            set
            {
                m_descriptorCode = value;
                switch (value.ToLower())
                {
                    case "dr":
                        m_descriptor = "Drifting";
                        break;
                    case "fz":
                        m_descriptor = "Freezing";
                        break;
                    case "bl":
                        m_descriptor = "Blowing";
                        break;
                    case "mi":
                        m_descriptor = "Shallow";
                        break;
                    case "lw":
                        m_descriptor = "Low";
                        break;
                    case "bc":
                        m_descriptor = "Patches";
                        break;
                    case "pr":
                        m_descriptor = "Partial";
                        break;
                    case "sh":
                        m_descriptor = "Shower";
                        break;
                    case "ts":
                        m_descriptor = "Thunderstorm";
                        break;
                    default:
                        m_descriptor = "";
                        break;
                }
            }
        }
        string m_preciptiation;
        string m_precipitationCode;
        /// <summary>
        /// Also keeps the raw code for its getter. Both "rw" and "ra" translate to "Rain", so only
        /// the getter can tell them apart.
        /// </summary>
        public string Precipitation
        {
            get { return m_precipitationCode; }
            set
            {
                m_precipitationCode = value;
                switch (value.ToLower())
                {
                    case "rw":
                        m_preciptiation = "Rain";
                        break;
                    case "sp":
                        m_preciptiation = "Snow Pellets";
                        break;
                    case "ra":
                        m_preciptiation = "Rain";
                        break;
                    case "dz":
                        m_preciptiation = "Drizzle";
                        break;
                    case "sn":
                        m_preciptiation = "Snow";
                        break;
                    case "sg":
                        m_preciptiation = "Snow Grains";
                        break;
                    case "ic":
                        m_preciptiation = "Ice Crystals";
                        break;
                    case "pe":
                        m_preciptiation = "Ice Pellets";
                        break;
                    case "gr":
                        m_preciptiation = "Hail";
                        break;
                    case "gs":
                        m_preciptiation = "Small Hail";
                        break;
                    case "up":
                        m_preciptiation = "Unknown";
                        break;
                    default:
                        m_preciptiation = "";
                        break;
                }
            }
        }
        string m_obscruation;
        /// <summary>
        /// Write-only: the code is translated and then dropped, and an unlisted code such as "ts"
        /// leaves the phrase empty.
        /// </summary>
        public string Obscuration
        {
            set
            {
                switch (value.ToLower())
                {
                    case "br":
                        m_obscruation = "Mist";
                        break;
                    case "fg":
                        m_obscruation = "Fog";
                        break;
                    case "fu":
                        m_obscruation = "Smoke";
                        break;
                    case "va":
                        m_obscruation = "Volcanic Ash";
                        break;
                    case "du":
                        m_obscruation = "Wide Dust";
                        break;
                    case "sa":
                        m_obscruation = "Sand";
                        break;
                    case "hz":
                        m_obscruation = "Haze";
                        break;
                    case "py":
                        m_obscruation = "Spray";
                        break;
                    default:
                        m_obscruation = "";
                        break;
                }
            }
        }
        string m_other;
        /// <summary>
        /// Its phrase is the last part of Text and the only one appended without a following space.
        /// </summary>
        public string Other
        {
            set
            {
                switch (value.ToLower())
                {
                    case "po":
                        m_other = "Dust Devils";
                        break;
                    case "sq":
                        m_other = "Squalls";
                        break;
                    case "fc":
                        m_other = "Tornado";
                        break;
                    case "ss":
                        m_other = "Sandstorm";
                        break;
                    default:
                        m_other = "";
                        break;
                }
            }
        }
    }
    [Serializable]
    public class Clouds : WxString
    {
        public LDistance Height;
        public enum How{
            LessThan = 0,
            Exact = 1,
            GreaterThan = 2
        }
        /// <summary>
        /// Starts as How.LessThan, the enum's zero value, so a layer whose HowTo was never set
        /// reads as "Detected ... AGL or Lower".
        /// </summary>
        How m_how;
        public string Cumulus
        {
            set
            {
                switch (value.ToLower())
                {
                    case "por":
                        break;
                    case "car":
                        break;
                    case "tcu":
                        break;
                }
            }
        }
        public Clouds.How HowTo
        {
            set
            {
                m_how = value;
            }
        }

        /// <summary>
        /// Wraps Height.TextandUnit according to m_how. For a height text H, GreaterThan gives
        /// "Reported H AGL or Higher" and Exact gives "H AGL". A How value outside the three named
        /// members returns the empty string.
        /// </summary>
        public override string TextandUnit
        {
            get
            {
                string cloud = "";
                switch (m_how)
                {
                    case Clouds.How.GreaterThan:
                        cloud = "Reported " + Height.TextandUnit + " AGL or Higher";
                        break;
                    case Clouds.How.LessThan:
                        cloud = "Detected " + Height.TextandUnit + " AGL or Lower";
                        break;
                    case Clouds.How.Exact:
                        cloud = Height.TextandUnit + " AGL";
                        break;
                }
                return cloud;
            }
        }
        
    }
}
