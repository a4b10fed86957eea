/*
 * Builds the MessageOption menu trees used to compose ATC radio calls (runways, headings,
 * altitudes) and turns identifiers, frequencies and numbers into spoken-style text by spelling
 * them out character by character. The letter and digit tables are static and filled lazily. The
 * letter table is filled on first need. The digit table is filled only by SynthesizeFrequency, so
 * ConvertToSynthetizableString speaks digits as words only after that method has run once. The
 * position reports read the static CurrentAirplaneEntity, which must be set before they are
 * called, and give a rounded nautical-mile distance and an eight-point compass direction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway.ATC
{
    public static class ATCUtilities
    {
        /// <summary>
        /// Shared airplane read by both position-report methods; they dereference it without a null
        /// check, so it must be assigned first.
        /// </summary>
        public static AirplaneEntity CurrentAirplaneEntity;
        /// <summary>
        /// Returns null, not an empty list, when the controller has no airport definition;
        /// otherwise every runway end is listed because ILS filtering is off.
        /// </summary>
        internal static List<MessageOption> GetRunwayOptions(ATCEntity atcEntity, List<MessageOption> childOptions = null)
        {
            List<MessageOption> options = null;
            if (atcEntity.AirportDefinition != null)
                options = GetRunwayOptions(atcEntity.AirportDefinition, childOptions, false);
            return options;
        }

        /// <summary>
        /// Splits a trailing letter off a procedure name and speaks it phonetically, then
        /// lowercases the whole name, so "XYZ2A" becomes "xyz2 alpha". A trailing digit leaves the
        /// name as is apart from lowercasing. An empty name throws on indexing, and a trailing
        /// character missing from Letters (such as a lowercase letter) throws on lookup. In both
        /// cases the catch returns the input unchanged and not lowercased.
        /// </summary>
        internal static string SynthesizeProcedureName(string procedureName)
        {
            var synthesizable = procedureName;
            try
            {
                var lastchar = synthesizable[synthesizable.Length - 1];
                if (!char.IsNumber(lastchar))
                {
                    synthesizable = synthesizable.Remove(synthesizable.Length - 1);
                    synthesizable = synthesizable + " " + Letters[lastchar];
                }
                synthesizable = synthesizable.ToLower();
            }
            catch (Exception)
            {
                synthesizable = procedureName;
            }

            return synthesizable;
        }

        public static List<MessageOption> GetRunwayOptions(ATCAirportDefinition airportDefinition, List<MessageOption>childOptions, bool ilsOnly)
        {
            var runwayOptions = new List<MessageOption>();

            foreach (var runway in airportDefinition.Runways)
            {
                // Because && binds tighter than ||, this reads as (ilsOnly && HighEndILS) ||
                // !ilsOnly: with ilsOnly false both ends are always added, and with it true only
                // ends that have an ILS are added. Each runway gives up to two options, high end
                // first. Both share the same runway Tag and the same childOptions list instance.
                if (ilsOnly && runway.HighEndILS || !ilsOnly)
                    runwayOptions.Add(
                        new MessageOption
                        {
                            MessageGroup = EntityState.CurrentRunway,
                            Label = $"Runway\n{runway.HighEndIdentifier}",
                            FullString = $"Runway {runway.HighEndIdentifier}",
                            SynthetizableString = $"Runway {SynthetizeRunwayNumber(runway.HighEndIdentifier)}",
                            ShortcutText = runway.HighEndIdentifier,
                            Tag = runway,
                            Children = childOptions,
                            Code = runway.HighEndIdentifier
                        });
                if (ilsOnly && runway.LowEndILS || !ilsOnly)
                    runwayOptions.Add(
                        new MessageOption
                        {
                            MessageGroup = EntityState.CurrentRunway,
                            Label = $"Runway\n{runway.LowEndIdentifier}",
                            FullString = $"Runway {runway.LowEndIdentifier}",
                            SynthetizableString = $"Runway {SynthetizeRunwayNumber(runway.LowEndIdentifier)}",
                            ShortcutText = runway.LowEndIdentifier,
                            Tag = runway,
                            Children = childOptions,
                            Code = runway.LowEndIdentifier
                        });
            }

            return runwayOptions;
        }
        public static List<MessageOption> GetHeadingOptions(List<MessageOption> childOptions)
        {
            var headingOptions = new List<MessageOption>();
            // Produces 36 options, 010 through 360; 000 is not offered. "D3" pads to three digits,
            // so for 10 the label is "010" and InsertSpaces makes it "Zero 1 Zero".
            for (int i = 10; i <= 360; i += 10)
            {
                headingOptions.Add(new MessageOption()
                {
                    Label = $"{i.ToString("D3", CultureInfo.InvariantCulture)}",
                    SynthetizableString = $"{InsertSpaces(i.ToString("D3", CultureInfo.InvariantCulture))}",
                    Children = childOptions,
                    Tag = i,
                    MessageGroup = EntityState.AssignedHeading,
                    Code = i.ToString()
                });
            }
            return headingOptions;
            
        }

        /// <summary>
        /// Builds a two-level menu. One group holds 3,000–9,000 ft in 1,000 ft steps. The other
        /// holds 10,000–19,000 ft, where values from 18,000 up are shown as flight levels (FL180,
        /// FL190). The leaves have no children.
        /// </summary>
        public static List<MessageOption> GetHoldAltitudeOptions(int aircraftAltitude)
        {
            var altitudeOptions = new List<MessageOption>();

            var lessThan10k = new List<MessageOption>();
            for (int i = 3000; i < 10000; i += 1000)
            {

                // The "n0" format with the invariant culture inserts a comma separator, so 3000 is
                // labelled "3,000ft" whatever the user's locale.
                lessThan10k.Add(new MessageOption() { Label = $"{i.ToString("n0", CultureInfo.InvariantCulture)}ft", SynthetizableString = $"{i.ToString("n0", CultureInfo.InvariantCulture)}", Tag = i, MessageGroup = EntityState.AssignedAltitude, Code = i.ToString() });
            }
            altitudeOptions.Add(new MessageOption() { Label = $"< 10,000ft", Children = lessThan10k });

            var greaterThan10k = new List<MessageOption>();
            for (int i = 10000; i < 20000; i += 1000)
            {
                if (i < 18000)
                { greaterThan10k.Add(new MessageOption() { Label = $"{i.ToString("n0", CultureInfo.InvariantCulture)}ft", SynthetizableString = $"{i.ToString("n0", CultureInfo.InvariantCulture)}", Tag = i, Code = i.ToString(), MessageGroup = EntityState.AssignedAltitude }); }
                else
                {
                    // The flight level is the altitude divided by 100 with integer division, so
                    // 18000 gives FL180, spoken "Flight Level 1 8 Zero".
                    greaterThan10k.Add(new MessageOption() { Label = $"FL{i / 100}", FullString = $"FL{i / 100}", SynthetizableString = $"Flight Level {InsertSpaces((i / 100).ToString())}", MessageGroup = EntityState.AssignedAltitude, Tag = i, Code = i.ToString() });

                }
            }
            altitudeOptions.Add(new MessageOption() { Label = $"> 10,000ft", Children = greaterThan10k });

            return altitudeOptions;
        }

        /// <summary>
        /// Gives 18 leaves from 1,000 to 9,500 ft in 500 ft steps and 51 leaves from 10,000 to
        /// 60,000 ft in 1,000 ft steps. Every leaf shares the same headings list as its children,
        /// so a heading can follow any altitude. The two group nodes carry no MessageGroup or Tag.
        /// </summary>
        public static List<MessageOption> GetAltitudeOptions(List<MessageOption> headings = null)
        {
            var altitudeOptions = new List<MessageOption>();

            var lessThan10k = new List<MessageOption>();
            for (int i = 1000; i < 10000; i += 500)
            {

                lessThan10k.Add(new MessageOption() { Label = $"{i.ToString("n0",CultureInfo.InvariantCulture)}ft", SynthetizableString = $"{i.ToString("n0",CultureInfo.InvariantCulture)}", Tag = i, Children = headings, MessageGroup = EntityState.AssignedAltitude, Code = i.ToString() });
            }
            altitudeOptions.Add(new MessageOption() { Label = $"< 10,000ft", Children = lessThan10k });

            var greaterThan10k = new List<MessageOption>();
            for (int i = 10000; i < 61000; i += 1000)
            {
                if (i < 18000)
                {
                    greaterThan10k.Add(new MessageOption() { Label = $"{i.ToString("n0", CultureInfo.InvariantCulture)}ft", SynthetizableString = $"{i.ToString("n0", CultureInfo.InvariantCulture)}", Tag = i, Children = headings, Code = i.ToString(), MessageGroup = EntityState.AssignedAltitude });
                }
                else
                {
                    greaterThan10k.Add(new MessageOption() { Label = $"FL{i / 100}", FullString = $"FL{i / 100}", SynthetizableString = $"Flight Level {InsertSpaces((i / 100).ToString())}", MessageGroup = EntityState.AssignedAltitude, Tag = i, Children = headings, Code = i.ToString() });

                }
            }
            altitudeOptions.Add(new MessageOption() { Label = $">= 10,000ft", Children = greaterThan10k });

            return altitudeOptions;
        }

        /// <summary>
        /// Puts a space after every character and then replaces each "0" with "Zero" and each "-"
        /// with "Minus", so "-10" becomes "Minus 1 Zero". The replacement runs after the spacing,
        /// so the inserted words stay whole. With synthesizable false the input is returned
        /// untouched.
        /// </summary>
        public static string InsertSpaces(string p, bool synthesizable = true)
        {
            if (!synthesizable)
                return p;
            var synthetizableString = string.Empty;
            foreach (var c in p)
                synthetizableString += $"{c.ToString()} ";
            synthetizableString = synthetizableString.Replace("0", "Zero");
            synthetizableString = synthetizableString.Replace("-", "Minus");
            return synthetizableString.Trim();
        }

        /// <summary>
        /// Drops leading zeros, spaces the characters, then spells the side suffix: "09L" becomes
        /// "9L", then "9 L", then "9 Left". The replacement order is safe because none of "Center",
        /// "Right" or "Left" contains a later uppercase key.
        /// </summary>
        public static string SynthetizeRunwayNumber(string runwayID)
        {
            var sb = new StringBuilder();
            runwayID = runwayID.TrimStart(new char[] { '0' });
            foreach (var letter in runwayID)
            {
                sb.AppendFormat("{0} ", letter);
            }

            return sb.ToString().TrimEnd().Replace("C", "Center").Replace("R", "Right").Replace("L", "Left");
        }

        /// <summary>
        /// The getter fills the table only when it is null, so a dictionary assigned through the
        /// setter is kept and used by every phonetic lookup.
        /// </summary>
        public static Dictionary<char, string> Letters { get { InitializeLetters(); return letters; } set => letters = value; }

        /// <summary>
        /// True when every character is uppercase, a digit, a hyphen or a space; an empty string
        /// also counts as true.
        /// </summary>
        private static bool IsAllUpper(string input)
        {
            for (int i = 0; i < input.Length; i++)
            {
                if (!Char.IsUpper(input[i]) && !Char.IsNumber(input[i]) && input[i] != '-' && input[i] != ' ')
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Phonetic alphabet keyed by uppercase letter, built by InitializeLetters.
        /// </summary>
        private static Dictionary<char, string> letters;
        /// <summary>
        /// Digit and separator words, built only inside SynthesizeFrequency.
        /// </summary>
        private static Dictionary<char, string> numbers;
         
        /// <summary>
        /// Trims trailing zeros and restores one zero if a separator would otherwise be left bare.
        /// So "121.500" becomes "121.5", spoken "One Two One Point Five", and "122.000" becomes
        /// "122.0", spoken "One Two Two Point Zero". Characters not in the table are written as
        /// they are.
        /// </summary>
        public static string SynthesizeFrequency(string str)
        {
            str = str.TrimEnd('0');
            if (str.EndsWith(".")|| str.EndsWith(","))
                str = str+"0";
            if (numbers == null)
            {
                numbers = new Dictionary<char, string>();
                numbers.Add('0', "Zero");
                numbers.Add('1', "One");

                numbers.Add('2', "Two");

                numbers.Add('3', "Three");

                numbers.Add('4', "Four");

                numbers.Add('5', "Five");

                numbers.Add('6', "Six");

                numbers.Add('7', "Seven");

                numbers.Add('8', "Eight");

                numbers.Add('9', "Niner");
                numbers.Add('.', "Point");
                numbers.Add(',', "Decimal");
            }

            StringBuilder sb = new StringBuilder();
            foreach (var letter in str)
            {
                if (numbers.ContainsKey(letter))
                    sb.AppendFormat("{0} ", numbers[letter]);
                else
                    sb.AppendFormat("{0} ", letter);
            }
            return sb.ToString().TrimEnd();
            
        }
        /// <summary>
        /// Only strings that pass IsAllUpper are spelled out; anything else, including mixed-case
        /// names, is returned as is. "AB1" becomes "Alpha Bravo 1", or "Alpha Bravo One" once
        /// SynthesizeFrequency has built the digit table.
        /// </summary>
        internal static string ConvertToSynthetizableString(string str)
        {
            if (!IsAllUpper(str))
                return str;
            InitializeLetters();
            StringBuilder sb = new StringBuilder();
            foreach (var letter in str)
            {
                if (letters.ContainsKey(letter))
                    sb.AppendFormat("{0} ", letters[letter]);
                else if (numbers != null && numbers.ContainsKey(letter))
                    sb.AppendFormat("{0} ", numbers[letter]);
                else
                    sb.AppendFormat("{0} ", letter);
            }

            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Builds the A–Z phonetic table once. Characters outside it, including lowercase letters,
        /// fall through to the callers' other branches.
        /// </summary>
        private static void InitializeLetters()
        {
            if (letters == null)
            {
                letters = new Dictionary<char, string>();
                letters.Add('A', "Alpha");

                letters.Add('B', "Bravo");

                letters.Add('C', "Charlie");

                letters.Add('D', "Delta");

                letters.Add('E', "Echo");

                letters.Add('F', "Foxtrot");

                letters.Add('G', "Golf");

                letters.Add('H', "Hotel");

                letters.Add('I', "India");

                letters.Add('J', "Juliet");

                letters.Add('K', "Kilo");

                letters.Add('L', "Lima");

                letters.Add('M', "Mike");

                letters.Add('N', "November");

                letters.Add('O', "Oscar");

                letters.Add('P', "Papa");

                letters.Add('Q', "Quebec");

                letters.Add('R', "Romeo");

                letters.Add('S', "Sierra");

                letters.Add('T', "Tango");

                letters.Add('U', "Uniform");

                letters.Add('V', "Victor");

                letters.Add('W', "Whiskey");

                letters.Add('X', "X Ray");

                letters.Add('Y', "Yankee");

                letters.Add('Z', "Zulu");
            }
        }

        /// <summary>
        /// A target within 200 ft of the last known altitude counts as Maintain. With a last
        /// altitude of 5,000, a target of 5,150 is Maintain and 5,300 is Climb. With no last
        /// position the method falls back to Climb.
        /// </summary>
        public static AltitudeChange GetAltDiff(WorldEntity entity, int altitude)
        {
            if (entity.LastPosition != null)
                if (Math.Abs(altitude - entity.LastPosition.Altitude) > 200)
                {
                    if (altitude > entity.LastPosition.Altitude)
                        return AltitudeChange.Climb;
                    else
                        return AltitudeChange.Descend;
                }
                else return AltitudeChange.Maintain;
            return AltitudeChange.Climb;
        }

        /// <summary>
        /// The factor 0.000539957 converts metres to nautical miles, and the result is rounded to a
        /// whole mile. The bearing is taken from the airport to the airplane, so the direction says
        /// where the plane is as seen from the field. A distance that rounds to 0 gives "Overhead".
        /// The altitude, when known, is rounded to a multiple of 100 and formatted with a comma,
        /// for example "at 3,200 feet".
        /// </summary>
        public static string GetAirplanePositioning(ATCEntity entity)
        {
            var controllerPosition = entity.AirportDefinition.Location;
            var airplanePosition = CurrentAirplaneEntity.Location;
            var distance = Math.Round(0.000539957 * Coordinate.Distance(airplanePosition, controllerPosition));
            double bearing = 0;
            Coordinate.Bearing(ref controllerPosition, ref airplanePosition, out bearing);
            var bearingString = GetBearingString(bearing);
            StringBuilder sb = new StringBuilder();
            if (distance < 1)
                sb.Append("Overhead ");
            else sb.AppendFormat("{0} Nautical Miles to the {1} ", distance, bearingString);
            if (CurrentAirplaneEntity.LastPosition != null)
                sb.AppendFormat("at {0} feet", (Math.Round(CurrentAirplaneEntity.LastPosition.Altitude / 100) * 100).ToString("n0",CultureInfo.InvariantCulture));
            return sb.ToString();
        }
        /// <summary>
        /// Uses the first airport that GetAirportsInRange returns, or an empty string when it
        /// returns none. The distance, bearing and altitude are computed as in
        /// GetAirplanePositioning, but the text names the airport: "12 Nautical Miles North East of
        /// ...".
        /// </summary>
        public static string GetAirplanePositioningFromClosestAirport(ATCEntity entity)
        {
            var airplanePosition = CurrentAirplaneEntity.Location;
            var closestAirport = ATCAviationDataManager.AviationDataManger.GetAirportsInRange(CurrentAirplaneEntity.Location).FirstOrDefault();
            if (closestAirport == null)
                return string.Empty;
            var distance = Math.Round(0.000539957 * Coordinate.Distance(airplanePosition, closestAirport.Location));
            double bearing = 0;
            var controllerPosition = closestAirport.Location;
            Coordinate.Bearing(ref controllerPosition, ref airplanePosition, out bearing);
            var bearingString = GetBearingString(bearing);
            var sb = new StringBuilder();
            sb.AppendFormat("{0} Nautical Miles {1} of {2} ", distance, bearingString, closestAirport.SynthesizedName);
            if (CurrentAirplaneEntity.LastPosition != null)
                sb.AppendFormat("at {0} feet", (Math.Round(CurrentAirplaneEntity.LastPosition.Altitude / 100) * 100).ToString("n0", CultureInfo.InvariantCulture));
            return sb.ToString();
        }


        /// <summary>
        /// Each of the eight compass centres matches bearings within 27.5 degrees of it. Bearings
        /// above 332.5 go straight to North so that they are not measured against 0. The windows
        /// overlap: 70 is within reach of both 45 and 90. When two centres match, the one
        /// enumerated later overwrites the earlier one.
        /// </summary>
        public static string GetBearingString(double bearing)
        {
            if (headingStrings == null)
            {
                headingStrings = new Dictionary<int, string>();
                headingStrings[0] = "North";
                headingStrings[45] = "North East";
                headingStrings[90] = "East";
                headingStrings[135] = "South East";
                headingStrings[180] = "South";
                headingStrings[225] = "South West";
                headingStrings[270] = "West";
                headingStrings[315] = "North West";
            }
            var headingString = "North";
            if (bearing > 360 - 27.5)
                headingString = "North";
            else
                foreach (var heading in headingStrings)
                {
                    if (Math.Abs(heading.Key - bearing) < 27.5)
                        headingString = heading.Value;
                }

            return headingString;
        }

        /// <summary>
        /// Single shared state object, created when the class is first used.
        /// </summary>
        public static UserAircraftState UserAircraftState = new UserAircraftState();

        /// <summary>
        /// Takes the length of the velocity vector and converts it, so 10 m/s becomes about 19.44
        /// kt.
        /// </summary>
        public static float GetVelocityInKts(float x, float y, float z)
        {
            return (float)ConvertMetersPerSecToKnots((float)Math.Sqrt(x * x + y * y + z * z));
        }

        public static float GetVelocityInMetersPerSec(float x, float y, float z)
        {
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }

        /// <summary>
        /// 1.9438444 is the number of knots in one metre per second.
        /// </summary>
        public static float ConvertMetersPerSecToKnots(float value)
        {
            return value * 1.9438444f;
        }

        private static Dictionary<int, string> headingStrings;

        /// <summary>
        /// Lowercases the name and expands abbreviations only when the full word is absent. The
        /// chain sends both "appr" and "app" to "approach", and a word starting with "arr" after a
        /// space also becomes "approach", so "city app" becomes "City Approach". Center-type
        /// frequencies get " center" appended, and the result is title-cased with the current
        /// culture.
        /// </summary>
        internal static string CleanupFrequencyName(ATCFrequencyDefinition frequencyDefinition)
        {
            var name = frequencyDefinition.Name.ToLower();
            //lets add missing things
            if (!name.Contains("approach") && !name.Contains("arrival"))
                name = name.Replace("appr", "app").Replace("app", "approach").Replace(" arr", " approach");
            if (!name.Contains("departure"))
                name = name.Replace("dep", "departure");
            if (frequencyDefinition.Type == ATCEntityType.Center && !name.Contains("center"))
                name = name + " center";
            //titlecase
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name);
        }
    }
    /// <summary>
    /// Builds an "N" registration from a number in 0–998 and two letters. rand.Next(25) yields
    /// 0–24, so adding 65 gives 'A' to 'Y'. Each call seeds a new Random from
    /// Environment.TickCount.
    /// </summary>
    public static class CallSignGenerator
    {
        public static string GenerateCallSign()
        {
            var N = "N";
            var rand = new Random(Environment.TickCount);
            var n = N + rand.Next(999).ToString();
            var max = 25;
            char c1 =(char)( rand.Next(max) + 65);
            char c2 =(char)( rand.Next(max) + 65);
            var callSign = n + c1 + c2;
            return callSign;
        }
        
        /// <summary>
        /// Returns a number from 0 to 998 as plain text with no padding.
        /// </summary>
        public static string GenerateFlightNumber()
        {
            var rand = new Random(Environment.TickCount);
            return rand.Next(999).ToString();
        }
    }
}
