/*
 * Builds the nested menu options and the speakable text used for air traffic control messages. The
 * option builders return lists of MessageOption whose Children lists nest further choices:
 * altitudes lead on to headings, runways lead on to a caller-supplied list, and terminals lead on
 * to gates. Each option's SynthetizableString holds the phrasing for speech, produced by the
 * string helpers such as InsertSpaces, SynthetizeRunwayNumber and SynthesizeFrequency. The
 * spelling-alphabet and digit tables are built lazily by InitializeLetters and shared by every
 * caller. The position reports read the static CurrentAirplaneEntity, which must be assigned
 * before either of them runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RenleLix.Cloud.Models.DataTransfer;
using Alvatec.InfiniteRunway;
using System.Globalization;
using RenleLix.Cloud.Multiplayer;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    public static class ATCUtilities
    {
        /// <summary>
        /// Aircraft described by GetAirplanePositioning and
        /// GetAirplanePositioningFromClosestAirport; both dereference it directly, so it must be
        /// set before either is called.
        /// </summary>
        public static AirplaneEntity CurrentAirplaneEntity;

        /// <summary>
        /// Spelling-alphabet words keyed by uppercase letter, and spoken words keyed by digit, '.'
        /// and ','. Both stay null until InitializeLetters fills them.
        /// </summary>
        static Dictionary<char, string> letters;
        static Dictionary<char, string> numbers;

        /// <summary>
        /// Returns null, not an empty list, when the controller has no airport definition;
        /// otherwise it lists every runway end, ILS or not.
        /// </summary>
        internal static List<MessageOption> GetRunwayOptions(ATCEntity atcEntity, List<MessageOption> childOptions)
        {
            List<MessageOption> options = null;

            if (atcEntity.AirportDefinition != null)
            {
                options = GetRunwayOptions(atcEntity.AirportDefinition, childOptions, false);
            }
            
            return options;
        }

        internal static List<MessageOption> GetParkingOptions(ATCEntity atcEntity, List<MessageOption> childOptions)
        {
            List<MessageOption> options = new List<MessageOption>();
            if (atcEntity.AirportDefinition != null)
            {
                // Each terminal with a non-empty name becomes one parent option whose children are
                // its gates; start locations with a null or empty Terminal are left out entirely.
                var groups = atcEntity.AirportDefinition.StartLocations.GroupBy(x => x.Terminal);
                foreach (var terminalStartGroup in groups)
                {
                    string terminal = terminalStartGroup.Key;
                    if(!string.IsNullOrEmpty(terminal))
                    {
                        List<MessageOption> gateOptions = new List<MessageOption>();
                        foreach (var startLocation in terminalStartGroup)
                        {
                            gateOptions.Add(new MessageOption()
                            {
                                MessageGroup = EntityState.CurrentParking,
                                Label = string.Format("{0}", startLocation.Name),
                                FullString = string.Format("{0}", startLocation.Name),
                                SynthetizableString = string.Format("{0}", startLocation.Name),
                                ShortcutText = startLocation.Name,
                                Tag = startLocation,
                                Code = startLocation.Name
                            });
                        }
                        // Gates sort by label with the default culture-aware string comparison, so
                        // "G10" comes before "G2".
                        gateOptions = gateOptions.OrderBy(x => x.Label).ToList();

                        // Inserted after sorting so the catch-all stays first; it has no Tag and
                        // uses the fixed Code "AnyParkingSpot" instead of a gate name.
                        gateOptions.Insert(0, new MessageOption()
                        {
                            MessageGroup = EntityState.CurrentParking,
                            Label = string.Format("{0} (Any Parking)", terminal),
                            FullString = string.Format("{0}", terminal),
                            SynthetizableString = string.Format("{0}", terminal),
                            ShortcutText = string.Format("{0} (Any Parking)", terminal),
                            Code = "AnyParkingSpot"
                        });
                        // The terminal parent has no MessageGroup or Code; only its children carry
                        // the CurrentParking group.
                        options.Add(new MessageOption()
                        {
                            Children = gateOptions,
                            Label = terminal,
                            FullString = terminal
                        });
                    }
                }
            }

            return options;
        }

        /// <summary>
        /// A name ending in a letter gets that letter spelled out, so "ABC1A" becomes "abc1 alpha";
        /// a name ending in a digit is only lowercased.
        /// </summary>
        internal static string SynthesizeProcedureName(string procedureName)
        {
            string str = procedureName;
            try
            {
                // An empty name throws here, and a last character missing from Letters, such as a
                // lowercase letter, throws at the lookup below; the catch then returns the input
                // unchanged and not lowercased.
                var x = str[str.Length - 1];
                if (!Char.IsNumber(x))
                {
                    str = str.Remove(str.Length - 1);
                    str = str + " " + Letters[x];
                }
                str = str.ToLower();
            }
            catch (Exception)
            {
                str = procedureName;
            }

            return str;
        }

        /// <summary>
        /// Emits up to two options per runway, high end first and then low end, each tagged with
        /// the runway record; every option shares the same childOptions list instance.
        /// </summary>
        public static List<MessageOption> GetRunwayOptions(ATCAirportDefinition airportDefinition, List<MessageOption> childOptions, bool ilsOnly)
        {
            List<MessageOption> options = new List<MessageOption>();
            var runways = airportDefinition.Runways;
            foreach (var runway in runways)
            {
                // && binds tighter than ||, so this reads (ilsOnly && HighEndILS) || !ilsOnly:
                // with ilsOnly false every end is included, and with it true only ends flagged for
                // ILS are.
                if (ilsOnly && runway.HighEndILS || ilsOnly == false)
                {
                    options.Add(new MessageOption()
                    {
                        MessageGroup = EntityState.CurrentRunway,
                        Label = string.Format("Runway\n{0}", runway.HighEndIdentifier),
                        FullString = string.Format("Runway {0}", runway.HighEndIdentifier),
                        SynthetizableString = string.Format("Runway {0}", SynthetizeRunwayNumber(runway.HighEndIdentifier)),
                        ShortcutText = runway.HighEndIdentifier,
                        Tag = runway,
                        Children = childOptions,
                        Code = runway.HighEndIdentifier
                    });
                }

                if (ilsOnly && runway.LowEndILS || ilsOnly == false)
                {
                    options.Add(new MessageOption()
                    {
                        MessageGroup = EntityState.CurrentRunway,
                        Label = string.Format("Runway\n{0}", runway.LowEndIdentifier),
                        FullString = string.Format("Runway {0}", runway.LowEndIdentifier),
                        SynthetizableString = string.Format("Runway {0}", SynthetizeRunwayNumber(runway.LowEndIdentifier)),
                        ShortcutText = runway.LowEndIdentifier,
                        Tag = runway,
                        Children = childOptions,
                        Code = runway.LowEndIdentifier
                    });
                }
            }
            return options;
        }

        /// <summary>
        /// Produces 36 headings, 010 through 360 in steps of 10, with no 000 entry.
        /// </summary>
        public static List<MessageOption> GetHeadingOptions(List<MessageOption> childOptions)
        {
            List<MessageOption> options = new List<MessageOption>();
            for (int i = 10; i <= 360; i += 10)
            {
                // Label is zero-padded to three digits while Code is not: heading 90 gives Label
                // "090", Code "90" and SynthetizableString "Zero 9 Zero".
                options.Add(new MessageOption()
                {
                    Label = i.ToString("D3", CultureInfo.InvariantCulture),
                    SynthetizableString = InsertSpaces(i.ToString("D3", CultureInfo.InvariantCulture)),
                    Children = childOptions,
                    Tag = i,
                    MessageGroup = EntityState.AssignedHeading,
                    Code = i.ToString()
                });
            }
            return options;
        }

        /// <summary>
        /// Two groups of leaf entries without Children: 3,000 to 9,000 ft, then 10,000 to 19,000
        /// ft.
        /// </summary>
        public static List<MessageOption> GetHoldAltitudeOptions(int aircraftAltitude)
        {
            List<MessageOption> options = new List<MessageOption>();

            List<MessageOption> options1 = new List<MessageOption>();
            int j;
            int start = 3000;

            for (j = start; j < 10000; j += 1000)
            {
                options1.Add(new MessageOption()
                { Label = string.Format("{0}ft", j.ToString("n0", CultureInfo.InvariantCulture)),
                    SynthetizableString = string.Format("{0}", j.ToString("n0", CultureInfo.InvariantCulture)),
                    Tag = j,
                    MessageGroup = EntityState.AssignedAltitude,
                    Code = j.ToString()
                });
            }

            options.Add(new MessageOption() {Label = "< 10,000ft", Children = options1 });

            List<MessageOption> options2 = new List<MessageOption>();

            for (j = 10000; j < 20000; j += 1000)
            {
                // From 18,000 up, entries read as flight levels: 18000 gives "FL180" and "Flight
                // Level 1 8 Zero".
                if(j < 18000)
                {
                    options2.Add(new MessageOption()
                    {
                        Label = string.Format("{0}ft", j.ToString("n0", CultureInfo.InvariantCulture)),
                        SynthetizableString = string.Format("{0}", j.ToString("n0", CultureInfo.InvariantCulture)),
                        Tag = j,
                        Code = j.ToString(),
                        MessageGroup = EntityState.AssignedAltitude
                    });
                }
                else
                {
                    options2.Add(new MessageOption()
                    {
                        Label = string.Format("FL{0}", j / 100),
                        FullString = string.Format("FL{0}", j / 100),
                        SynthetizableString = string.Format("Flight Level {0}", InsertSpaces((j / 100).ToString())),
                        MessageGroup = EntityState.AssignedAltitude,
                        Tag = j,
                        Code = j.ToString()
                    });
                }
            }

            options.Add(new MessageOption() { Label = "> 10,000ft", Children = options2 }); 
            return options;
        }

        /// <summary>
        /// Same layout as the hold menu but wider: 1,000 to 9,500 ft every 500, then 10,000 to
        /// 60,000 ft every 1,000, and every altitude leads on to the given headings.
        /// </summary>
        public static List<MessageOption> GetAltitudeOptions(List<MessageOption> headings)
        {
            List<MessageOption> options = new List<MessageOption>();

            List<MessageOption> options1 = new List<MessageOption>();

            int j;
            for (j = 1000; j < 10000; j += 500)
            {
                options1.Add(new MessageOption()
                {
                    Label = string.Format("{0}ft", j.ToString("n0", CultureInfo.InvariantCulture)),
                    SynthetizableString = string.Format("{0}", j.ToString("n0", CultureInfo.InvariantCulture)),
                    Tag = j,
                    Children = headings,
                    MessageGroup = EntityState.AssignedAltitude,
                    Code = j.ToString()
                });
            }

            options.Add(new MessageOption() { Label = "< 10,000ft", Children = options1 });

            List<MessageOption> options2 = new List<MessageOption>();
            // Fifty-one entries; the loop stops before 61000, so the top choice is 60000, shown as
            // FL600.
            for (j = 10000; j < 61000; j += 1000)
            {
                if (j < 18000)
                {
                    options2.Add(new MessageOption()
                    {
                        Label = string.Format("{0}ft", j.ToString("n0", CultureInfo.InvariantCulture)),
                        SynthetizableString = string.Format("{0}", j.ToString("n0", CultureInfo.InvariantCulture)),
                        Tag = j,
                        Children = headings,
                        Code = j.ToString(),
                        MessageGroup = EntityState.AssignedAltitude
                    });
                }
                else
                {
                    options2.Add(new MessageOption()
                    {
                        Label = string.Format("FL{0}", j / 100),
                        FullString = string.Format("FL{0}", j / 100),
                        SynthetizableString = string.Format("Flight Level {0}", InsertSpaces((j / 100).ToString())),
                        MessageGroup = EntityState.AssignedAltitude,
                        Tag = j,
                        Children = headings,
                        Code = j.ToString()
                    });
                }
            }

            options.Add(new MessageOption() { Label = ">= 10,000ft", Children = options2 });

            return options;
        }

        /// <summary>
        /// Spaces out each character for speech: "090" becomes "0 9 0 " and, after the replacements
        /// and trim, "Zero 9 Zero". Digits other than zero stay as digits. With synthesizable
        /// false, the input comes back as is.
        /// </summary>
        public static string InsertSpaces(string p, bool synthesizable = true)
        {
            if (!synthesizable)
            {
                return p;
            }
            string str = string.Empty;

            foreach (char c in p)
            {
                str = str + c.ToString() + " ";
            }

            // This runs after spacing so that each zero becomes its own word: "00" gives "Zero
            // Zero".
            str = str.Replace("0", "Zero");
            str = str.Replace("-", "Minus");

            return str.Trim();
        }

        /// <summary>
        /// "09L" loses its leading zero to "9L", is spaced to "9 L", and its suffix is then spoken,
        /// giving "9 Left"; C and R become Center and Right.
        /// </summary>
        public static string SynthetizeRunwayNumber(string runwayID)
        {
            StringBuilder sb = new StringBuilder();
            runwayID = runwayID.TrimStart(new char[] { '0' });
            foreach (char item in runwayID)
            {
                sb.AppendFormat("{0} ", item);
            }
            // Replacing C first is harmless, because "Center" contains no uppercase R or L for the
            // later replacements to catch.
            return sb.ToString().TrimEnd().Replace("C", "Center").Replace("R", "Right").Replace("L", "Left");
        }

        /// <summary>
        /// The getter builds both tables on first use. The setter replaces only the letter table,
        /// and InitializeLetters keeps a value set this way because it fills only null tables.
        /// </summary>
        public static Dictionary<char, string> Letters { get { InitializeLetters(); return letters;} set { letters = value; } }

        /// <summary>
        /// True when every character is uppercase, a digit, '-' or a space, so an empty string also
        /// passes.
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
        /// Speaks a frequency one character at a time: "118.500" trims to "118.5" and becomes "One
        /// One Eight Point Five".
        /// </summary>
        public static string SynthesizeFrequency(string str)
        {
            str = str.TrimEnd('0');
            // "121.000" trims to "121."; restoring one zero makes it read "One Two One Point Zero"
            // instead of ending on the separator.
            if(str.EndsWith(".") || str.EndsWith(","))
            {
                str += "0";
            }

            InitializeLetters();
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if (numbers.ContainsKey(c))
                {
                    sb.AppendFormat("{0} ", numbers[c]);
                }
                else
                {
                    sb.AppendFormat("{0} ", c);
                }
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Spells out all-capital identifiers, so "KLAX" becomes "Kilo Lima Alpha X Ray" and "A-1"
        /// becomes "Alpha - One"; text with any lowercase letter is returned unchanged.
        /// </summary>
        internal static string ConvertToSynthetizableString(string str)
        {
            if (!ATCUtilities.IsAllUpper(str))
            {
                return str;
            }
            InitializeLetters();
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if (letters.ContainsKey(c))
                {
                    sb.AppendFormat("{0} ", letters[c]);
                }
                else if (numbers.ContainsKey(c))
                {
                    sb.AppendFormat("{0} ", numbers[c]);
                }
                else
                {
                    sb.AppendFormat("{0} ", c);
                }
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Each table is built only while it is null, so repeat calls do no work.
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
        }

        /// <summary>
        /// Uses a 200 band around the last reported altitude. With a last altitude of 5,000, a
        /// target of 5,150 gives Maintain, 5,300 gives Climb and 4,700 gives Descend; a gap of
        /// exactly 200 still gives Maintain. With no last position the result is Climb.
        /// </summary>
        public static AltitudeChange GetAltDiff(WorldEntity entity, int altitude)
        {
            if (entity.LastPosition != null)
            {
                if (Math.Abs(altitude - entity.LastPosition.Altitude) > 200)
                {
                    if (altitude > entity.LastPosition.Altitude)
                    {
                        return AltitudeChange.Climb;
                    }
                    else
                    {
                        return AltitudeChange.Descend;
                    }
                }
                else
                {
                    return AltitudeChange.Maintain;
                }
            }
            else
            {
                return AltitudeChange.Climb;
            }
        }

        /// <summary>
        /// Produces text such as "12 Nautical Miles to the North East at 5,000 feet";
        /// entity.AirportDefinition must also be set.
        /// </summary>
        public static string GetAirplanePositioning(ATCEntity entity)
        {
            var coord = entity.AirportDefinition.Location;
            var myCoord = CurrentAirplaneEntity.Location;

            // 0.000539957 is the metres-to-nautical-miles factor, and the result is rounded to
            // whole miles.
            var dist = Math.Round(0.000539957 * Coordinate.Distance(myCoord, coord));
            double angle = 0;
            // The bearing runs from the airport to the aircraft, so the direction says where the
            // aircraft lies as seen from the airport.
            Coordinate.Bearing(ref coord, ref myCoord, ref angle);

            var bearingString = GetBearingString(angle);

            StringBuilder sb = new StringBuilder();
            // A distance that rounds to 0 is reported as "Overhead".
            if (dist < 1)
            {
                sb.Append("Overhead ");
            }
            else
            {
                sb.AppendFormat("{0} Nautical Miles to the {1} ", dist, bearingString);
            }
            if (CurrentAirplaneEntity.LastPosition != null)
            {
                // Rounds to the nearest hundred: 4,960 gives 49.6, which rounds to 50 and prints
                // "5,000". Math.Round sends halves to the even neighbour, so 4,850 prints "4,800".
                // Without a last position the text ends after the direction, keeping its trailing
                // space.
                sb.AppendFormat("at {0} feet", (Math.Round(CurrentAirplaneEntity.LastPosition.Altitude / 100) * 100).ToString("n0", CultureInfo.InvariantCulture));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Like GetAirplanePositioning, but the reference is the first airport GetAirportsInRange
        /// returns, named by its SynthesizedName; returns an empty string when there is none.
        /// </summary>
        public static string GetAirplanePositioningFromClosestAirport(ATCEntity entity)
        {
            var airportAround = ATCAviationDataManager.AviationDataManger.GetAirportsInRange(CurrentAirplaneEntity.Location).FirstOrDefault();

            if (airportAround == null) return string.Empty;

            var dist = Math.Round(0.000539957 * Coordinate.Distance(CurrentAirplaneEntity.Location, airportAround.Location));
            double angle = 0;
            var airportCoord = airportAround.Location;
            var myCoord = CurrentAirplaneEntity.Location;
            Coordinate.Bearing(ref airportCoord, ref myCoord, ref angle);

            var bearingString = GetBearingString(angle);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} Nautical Miles {1} of {2} ", dist, bearingString, airportAround.SynthesizedName);

            if (CurrentAirplaneEntity.LastPosition != null)
            {
                sb.AppendFormat("at {0} feet", (Math.Round(CurrentAirplaneEntity.LastPosition.Altitude / 100) * 100).ToString("n0", CultureInfo.InvariantCulture));
            }

            return sb.ToString();
        }

        static Dictionary<int, string> headingStrings;

        /// <summary>
        /// Above 332.5 the result is North. Otherwise every key within 27.5 degrees matches, and
        /// the last match in enumeration order wins, because the windows overlap. For example, 100
        /// matches only 90 and gives East, while 25 is within range of both 0 and 45. A bearing
        /// with no match stays North.
        /// </summary>
        public static string GetBearingString(double bearing)
        {
            if ((headingStrings == null))
            {
                // Create and set the heading strings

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
            string str = "North";
            if ((bearing > (332.5)))
            {
                str = "North";
            }
            else
            {
                foreach (var kp in headingStrings)
                {
                    if ((Math.Abs(((float)(kp.Key)) - bearing) < 27.5))
                    {
                        str = kp.Value;
                    }
                }
            }
            return str;
        }

        /// <summary>
        /// Speed is the magnitude of the x, y and z components, converted to knots.
        /// </summary>
        public static float GetVelocityInKts(float x, float y, float z)
        {
            return ConvertMetersPerSecToKnots((float)Math.Sqrt(x * x + y * y + z * z));
        }
        public static float GetVelocityInMetersPerSec(float x, float y, float z)
        {
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }
        /// <summary>
        /// 1.9438444 knots per metre per second: 100 m/s gives about 194.4 kn.
        /// </summary>
        public static float ConvertMetersPerSecToKnots(float value)
        {
            return value * 1.9438444f;
        }
        public static UserAircraftState UserAircraftState = new UserAircraftState();

        /// <summary>
        /// "Ocean Appr" becomes "Ocean Approach". "dep" expands unless "departure" already appears,
        /// and Center frequencies get " center" appended before title-casing.
        /// </summary>
        internal static string CleanupFrequencyName(ATCFrequencyDefinition frequencyDefinition)
        {
            string name = frequencyDefinition.Name.ToLower();
            if(!name.Contains("approach") && !name.Contains("arrival"))
            {
                // "appr" is first cut to "app" so that the next replacement yields "approach"
                // rather than "approachr".
                name = name.Replace("appr", "app").Replace("app", "approach").Replace(" arr", " approach");
            }
            if(!name.Contains("departure"))
            {
                name = name.Replace("dep", "departure");
            }
            if(frequencyDefinition.Type == ATCEntityType.Center && !name.Contains("center"))
            {
                name += " center";
            }

            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name);
        }
    }
}
