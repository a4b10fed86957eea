// Class to store and serialize METAR data.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Alvatec.InfiniteRunway.Weather
{
    /// <summary>
    /// Holds one decoded METAR report: the raw line, identifiers, time, remarks, value objects for
    /// the measurements, and capped lists for visibility, weather, cloud and runway groups. Decode
    /// fills it in one pass and then derives humidity.
    /// </summary>
    public class Metar
    {
        public string metarStr = null;
        public string notes = null;

        // METAR string overview
        public string icao = null;
        public string type = null;

        public DateTime reportTimeUTC;

        public string remarks = null;
        public string reportMod = null;

        // Temperature+Dewpoint+Humidity
        public Temperature temperature = new Temperature();
        public Temperature dewpoint = new Temperature();
        public Humidity humidity = new Humidity();

        // Pressure
        public Pressure pressure = new Pressure();

        // Precipitation
        public Precipitation precipitation = new Precipitation();

        // Wind
        public Wind wind = new Wind();

        // Visibility
        private const int MaxVisibilityGroup = 3;
        public List<Visibility> visibilityList = new List<Visibility>();

        // Weather
        private const int MaxWeatherGroup = 3;
        public List<Weather> weatherList = new List<Weather>();

        // Clouds
        private const int MaxCloudGroup = 3;
        public List<Clouds> cloudsList = new List<Clouds>();

        // Runway
        private const int MaxRunwayGroup = 4;
        public List<Runway> runwayList = new List<Runway>();

        public Metar()
        {
        }

        /// <summary>
        /// Replaces each value object with a new instance but clears the lists in place, so callers
        /// holding a list reference still see the same list, now empty.
        /// </summary>
        public void ClearFields()
        {
            metarStr = null;
            reportMod = null;
            notes = null;

            icao = null;
            type = null;

            temperature = new Temperature();
            dewpoint = new Temperature();
            humidity = new Humidity();

            pressure = new Pressure();

            precipitation = new Precipitation();

            wind = new Wind();

            remarks = null;
            visibilityList.Clear();
            weatherList.Clear();
            cloudsList.Clear();
            runwayList.Clear();
        }

        /// <summary>
        /// Reads a METAR line; the report's day and time are taken in the month of now (or the one
        /// before, when the day lies ahead of now).
        /// </summary>
        public void Decode(string text, DateTime now)
        {
            ClearFields();
            metarStr = text.Trim();
            // Removing empty entries keeps repeated spaces from producing empty tokens, which
            // would otherwise reach every pattern below.
            string[] parts = metarStr.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Match m;
            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i];
                // Everything after RMK is joined back into remarks and is not decoded, so remark
                // tokens can never change the parsed fields.
                if (p == "RMK")
                {
                    remarks = string.Join(" ", parts, i + 1, parts.Length - i - 1);
                    break;
                }
                if (p == "METAR" || p == "SPECI")
                    type = p;
                else if (p == "AUTO" || p == "COR")
                    reportMod = p;
                else if (icao == null && Regex.IsMatch(p, "^[A-Z][A-Z0-9]{3}$"))
                    icao = p;
                else if ((m = Regex.Match(p, @"^(\d\d)(\d\d)(\d\d)Z$")).Success)
                {
                    // Example: token "051230Z" with now on the 3rd: day 5 is greater than 3, so t
                    // moves to the first of the previous month, then adds 4 days, 12 hours and 30
                    // minutes.
                    DateTime t = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
                    if (int.Parse(m.Groups[1].Value) > now.Day)
                        t = t.AddMonths(-1);
                    reportTimeUTC = t.AddDays(int.Parse(m.Groups[1].Value) - 1).AddHours(int.Parse(m.Groups[2].Value)).AddMinutes(int.Parse(m.Groups[3].Value));
                }
                else if ((m = Regex.Match(p, @"^(\d{3}|VRB)(\d{2,3})(G(\d{2,3}))?(KT|MPS|KMH)$")).Success)
                {
                    // Wind speeds are kept in knots.
                    double factor = m.Groups[5].Value == "KT" ? 1.0 : m.Groups[5].Value == "MPS" ? 3600.0 / 1852.0 : 1.0 / 1.852;
                    // VRB has no numeric direction, so -1 is stored in place of one.
                    if (m.Groups[1].Value == "VRB")
                    {
                        wind.Direction.Special = "Vrb";
                        wind.Direction.Degrees = -1;
                    }
                    else
                        wind.Direction.Degrees = int.Parse(m.Groups[1].Value);
                    // The value is multiplied into knots before it is stored with the Knots unit;
                    // for example, 10MPS gives 10 × 3600 / 1852 ≈ 19.44.
                    wind.Speed.SetValue(int.Parse(m.Groups[2].Value) * factor, (int)Speed.Units.Knots);
                    if (m.Groups[4].Success)
                        wind.Gust.SetValue(int.Parse(m.Groups[4].Value) * factor, (int)Speed.Units.Knots);
                }
                else if ((m = Regex.Match(p, @"^(\d{3})V(\d{3})$")).Success)
                {
                    // A token like "180V240" records the two ends of the direction range; it does
                    // not change the main direction.
                    wind.VarDirBeg.Degrees = int.Parse(m.Groups[1].Value);
                    wind.VarDirEnd.Degrees = int.Parse(m.Groups[2].Value);
                }
                else if (p == "CAVOK")
                    AddVisibility(10000, Visibility.How.GreaterThan);
                else if ((m = Regex.Match(p, @"^(\d{4})(NDV)?$")).Success && visibilityList.Count < MaxVisibilityGroup)
                {
                    // 9999 stands for 10 km or more.
                    int metres = int.Parse(m.Groups[1].Value);
                    AddVisibility(metres == 9999 ? 10000 : metres, metres == 9999 ? Visibility.How.GreaterThan : Visibility.How.Exact);
                }
                else if ((m = Regex.Match(p, @"^([PM])?(\d+)?(?:(\d)/(\d))?SM$")).Success)
                {
                    // Statute miles; a whole number may stand in the token before, as in "1 1/2SM".
                    double miles = (m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0) + (m.Groups[3].Success ? double.Parse(m.Groups[3].Value) / double.Parse(m.Groups[4].Value) : 0);
                    // The whole-mile part arrives as its own one-digit token: "1 1/2SM" gives 0.5
                    // from this token plus 1 from the previous one, so 1.5 × 1609.344 = 2414.016
                    // metres.
                    if (i > 0 && Regex.IsMatch(parts[i - 1], @"^\d$"))
                        miles += int.Parse(parts[i - 1]);
                    AddVisibility(miles * 1609.344, m.Groups[1].Value == "P" ? Visibility.How.GreaterThan : m.Groups[1].Value == "M" ? Visibility.How.LessThan : Visibility.How.Exact);
                }
                else if ((m = Regex.Match(p, @"^(FEW|SCT|BKN|OVC|VV)(\d{3}|///)(CB|TCU)?$")).Success && cloudsList.Count < MaxCloudGroup)
                {
                    Clouds c = new Clouds();
                    c.Text = m.Groups[1].Value;
                    c.Height = new LDistance();
                    // "///" means the height was not reported, so the height is left at its
                    // default instead of being parsed.
                    if (m.Groups[2].Value != "///")
                        c.Height.SetValue(int.Parse(m.Groups[2].Value) * 100, (int)LDistance.Units.Feet);
                    c.HowTo = Clouds.How.Exact;
                    cloudsList.Add(c);
                }
                else if (p == "SKC" || p == "CLR" || p == "NSC" || p == "NCD")
                {
                    // These no-cloud codes store only their text, with a default height and no
                    // HowTo set.
                    Clouds c = new Clouds();
                    c.Text = p;
                    c.Height = new LDistance();
                    cloudsList.Add(c);
                }
                else if ((m = Regex.Match(p, @"^(M?\d\d)/(M?\d\d)?$")).Success)
                {
                    // M marks a negative value, so "M05/M10" gives -5 and -10; in "15/" the dew
                    // point group is absent and the dew point keeps its previous value.
                    temperature.SetValue(int.Parse(m.Groups[1].Value.Replace('M', '-')), (int)Temperature.Units.Celcius);
                    if (m.Groups[2].Success)
                        dewpoint.SetValue(int.Parse(m.Groups[2].Value.Replace('M', '-')), (int)Temperature.Units.Celcius);
                }
                else if ((m = Regex.Match(p, @"^Q(\d{4})$")).Success)
                    pressure.SetValue(int.Parse(m.Groups[1].Value), (int)Pressure.Units.MilliBar);
                else if ((m = Regex.Match(p, @"^A(\d{4})$")).Success)
                    pressure.SetValue(int.Parse(m.Groups[1].Value) / 100.0, (int)Pressure.Units.InchesHg);
                else if ((m = Regex.Match(p, @"^([+-]|VC)?(MI|PR|BC|DR|BL|SH|TS|FZ)?((?:DZ|RA|SN|SG|IC|PE|GR|GS|UP)*)(BR|FG|FU|VA|DU|SA|HZ|PY)?(PO|SQ|FC|SS)?$")).Success && p.Length > 1 && weatherList.Count < MaxWeatherGroup)
                {
                    Weather w = new Weather();
                    w.Proximity = m.Groups[1].Value == "VC" ? "VC" : "";
                    w.Intensity = m.Groups[1].Value == "VC" ? "" : m.Groups[1].Value;
                    w.Descriptor = m.Groups[2].Value;
                    // The first precipitation code counts; a thunderstorm alone stands as the precipitation.
                    string precipitation = m.Groups[3].Value.Length >= 2 ? m.Groups[3].Value.Substring(0, 2) : m.Groups[2].Value == "TS" ? "TS" : m.Groups[4].Value;
                    w.Precipitation = precipitation;
                    w.Obscuration = m.Groups[4].Value;
                    w.Other = m.Groups[5].Value;
                    weatherList.Add(w);
                }
            }
            // Runs after the loop, so humidity uses whatever temperature and dew point the whole
            // line has set.
            DerivedParameters();
        }

        private void AddVisibility(double metres, Visibility.How how)
        {
            Visibility v = new Visibility();
            // Visibility is always stored in metres; callers convert statute miles before calling.
            v.SetValue(metres, (int)LDistance.Units.Meter);
            v.HowTo = how;
            visibilityList.Add(v);
        }

        private void DerivedParameters()
        {
            // Both values are read as stored, which is Celsius when Decode has set them.
            double t = temperature.Value;
            double td = dewpoint.Value;
            // Relative humidity from temperature and dew point in Celsius using a Magnus form;
            // equal temperature and dew point give 100.
            humidity.Value = 100.0 * Math.Exp(17.625 * td / (243.04 + td)) / Math.Exp(17.625 * t / (243.04 + t));
        }
    }
}
