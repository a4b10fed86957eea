/*
 * Reads space-separated, row-coded text databases into in-memory airports, runways, navaids, fixes
 * and airways, and records the problems it finds instead of stopping. Every public load method
 * goes through LoadDatabase, which opens a ParserState for the file, registers it for the calling
 * thread and walks the file line by line. ProcessLine hands each line either to a caller-supplied
 * processor (fixes, airways) or to the reader registered for its leading row code. Airport rows
 * build on ParserState.Airport, the airport opened by the last row 1, while navaid rows go into
 * shared lists. ConnectAirportNavData only sees navaids and runways already loaded, so it has to
 * run after both the airport and the navaid files.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway.Tools.AirportParser
{
    /// <summary>
    /// Results live in the instance fields below, so one instance accumulates across every file it
    /// loads; nothing here clears them between loads.
    /// </summary>
    public class XPlaneDatabaseParser
    {
        /// <summary>
        /// Maps each airport created by ReadAirport to the path it was read from;
        /// GetFilenameForAirport reads it, and ReadAirport uses it to name the earlier file when an
        /// ICAO is defined twice.
        /// </summary>
        private ConcurrentDictionary<ParserAirportDefinition, string> AirportFileNameMap;
        private string currentICAO;
        /// <summary>
        /// Returns a fresh list that callers can change without touching the bag; a ConcurrentBag
        /// does not keep insertion order, so airports are not guaranteed to come back in file
        /// order.
        /// </summary>
        public List<ParserAirportDefinition> GetAirports()
        {
            return new List<ParserAirportDefinition>(airports.ToList());
        }
        /// <summary>
        /// ReadAirport looks airports up here by ICAO with a linear scan, so each new row 1 costs
        /// time proportional to the airports already loaded.
        /// </summary>
        private ConcurrentBag<ParserAirportDefinition> airports = new ConcurrentBag<ParserAirportDefinition>();
        /// <summary>
        /// Localizer, glideslope and marker rows (codes 4 to 9) land here with their airport ICAO
        /// and runway; ConnectAirportNavData later attaches them to runway ends.
        /// </summary>
        private List<AirportNavaid> airportNavaids = new List<AirportNavaid>();
        public List<AirportNavaid> AirportNavaids
        {
            get => airportNavaids;
            set => airportNavaids = value;
        }
        /// <summary>
        /// NDB and VOR rows (codes 2 and 3) land here; they carry no airport or runway and are
        /// never matched to one.
        /// </summary>
        private List<NavaidBase> nonAirportNavaids = new List<NavaidBase>();
        public List<NavaidBase> NonAirportNavaids
        {
            get => nonAirportNavaids;
            set => nonAirportNavaids = value;
        }
        /// <summary>
        /// Filled only by LoadAirways.
        /// </summary>
        private List<Airway> airways = new List<Airway>();
        public List<Airway> Airways
        {
            get => airways;
            set => airways = value;
        }
        /// <summary>
        /// Filled only by LoadFixes, which skips a fix when another of the same name lies close by.
        /// </summary>
        private List<Fix> fixes = new List<Fix>();
        public List<Fix> Fixes
        {
            get => fixes;
            set => fixes = value;
        }

        public XPlaneDatabaseParser()
        {
            AirportFileNameMap = new ConcurrentDictionary<ParserAirportDefinition, string>();
            // Readers is declared further down, but field initializers run before the constructor
            // body, so the dictionary already exists here; Dictionary.Add throws on a repeated
            // key, so each row code gets exactly one reader.
            Readers .Add(1, ReadAirport);
            Readers .Add(100, ReadRunway);
            Readers .Add(21, ReadLightingObject);
            Readers .Add(10, ReadOldLines);
            Readers .Add(14, ReadViewpoint);
            Readers .Add(15, ReadStartLocation);
            Readers .Add(1300, ReadNewStartLocation);
            Readers .Add(1302, ReadAirportMetadata);
            Readers .Add(1200, ReadTaxiRoutes);
            Readers .Add(18, ReadBeacon);
            Readers .Add(110, ReadPavement);
            Readers .Add(120, ReadLines);
            Readers .Add(130, ReadAirportBoundary);
            Readers .Add(19, ReadWindsock);
            Readers .Add(20, ReadTaxiwaySigns);

            // Codes 50 through 56 all share ReadFrequency, which tells them apart by switching on
            // the row code again.
            for (int i = 50; i <= 56; i++)
            {
                Readers .Add(i, ReadFrequency);
            }

            // Codes 2 to 9 are navaid rows; ProcessLine dispatches them whether or not an airport
            // is open, so they work in a nav data file that has no row 1.
            Readers .Add(2, ReadNDB);
            Readers .Add(3, ReadVOR);
            Readers .Add(4, ReadLocalizer);
            // Codes 4 and 5 both become Localizer objects; the row code itself is not stored.
            Readers .Add(5, ReadLocalizer);
            Readers .Add(6, ReadGlideslope);

            // Codes 7, 8 and 9 share ReadMarker, which casts the code into MarkerType.
            for (int i = 7; i <= 9; i++)
            {
                Readers.Add(i, ReadMarker);
            }

        }


        /// <summary>
        /// Holds the ParserState of the load running on each thread; LoadDatabase sets the entry at
        /// the start and sets it to null at the end without removing the key.
        /// </summary>
        private ConcurrentDictionary<Thread, ParserState> currentParserState = new ConcurrentDictionary<Thread, ParserState>();

        /// <summary>
        /// Row code to reader; each reader gets the state plus the line already split into words,
        /// with words[0] still being the row code. verifyEnumInt also looks readers up here to name
        /// them in its messages.
        /// </summary>
        private Dictionary<int, Action<ParserState, string[]>> Readers = new Dictionary<int, Action<ParserState, string[]>>();

        /// <summary>
        /// A null line processor makes ProcessLine dispatch by row code through Readers.
        /// </summary>
        public void LoadAirport(string file)
        {
            LoadDatabase(file, null);
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an airport this parser did not
        /// create.
        /// </summary>
        public string GetFilenameForAirport(ParserAirportDefinition airport)
        {
            return AirportFileNameMap[airport];
        }

        /// <summary>
        /// Every add in this class takes lock(Errors) first. The two navaid exception types are not
        /// stored here; ConnectAirportNavData returns them instead.
        /// </summary>
        private List<ParsingException> Errors = new List<ParsingException>();

        /// <summary>
        /// Writes one text file per error kind into the current working directory, named from
        /// FriendlyName with spaces turned into underscores, so Duplicate Airports goes to
        /// Duplicate_Airports.txt. Each file starts with the kind name and a blank line, then each
        /// message; an existing file of that name is overwritten.
        /// </summary>
        public void DumpErrors()
        {
            // Sorting by type name puts all errors of one type next to each other, and each
            // exception type here has its own FriendlyName, so every kind forms one run and its
            // file is opened once; OrderByDescending is stable, so a run keeps the order the
            // errors were recorded.
            var orderedErrors = Errors.OrderByDescending(x => x.GetType().Name);

            // Starts empty so the first error, whose FriendlyName is never empty here, always
            // opens a file.
            string filter = string.Empty;

            StreamWriter writer = null;

            foreach (var error in orderedErrors)
            {
                var friendlyName = error.FriendlyName;

                if (filter != friendlyName)
                {
                    // Closes the previous kind's file before opening the next one.
                    if (writer != null)
                    {
                        writer.Close();
                        writer.Dispose();
                        writer = null;
                    }

                    writer = new StreamWriter(friendlyName.Replace(" ", "_") + ".txt");

                    writer.WriteLine(friendlyName);
                    writer.WriteLine();

                    filter = friendlyName;
                }

                writer.WriteLine(error.Message);
            }

            // Closes the last file; writer stays null when Errors is empty, and then no file is
            // written.
            if (writer != null)
            {
                writer.Close();
                writer.Dispose();
                writer = null;
            }
        }

        /// <summary>
        /// Only lines of exactly three words are used, read as latitude, longitude and name; any
        /// other line is skipped silently. fixesByName spans all the paths of one call, so
        /// duplicates are caught across those files, but a second call starts with an empty map.
        /// </summary>
        public void LoadFixes(string[] paths)
        {
            Dictionary<string, List<Fix>> fixesByName = new Dictionary<string, List<Fix>>();

            foreach (var path in paths)
            {
                this.LoadDatabase(path, (items) =>
                {
                    if (items.Length == 3)
                    {
                        Fix fix = new Fix();
                        fix.Name = items[2];
                        // Coordinate takes longitude first, so the second word is the longitude
                        // and the first the latitude.
                        fix.Location = new Coordinate(double.Parse(items[1], CultureInfo.InvariantCulture), double.Parse(items[0], CultureInfo.InvariantCulture));

                        // This local shadows the fixes field, which is why the field is reached
                        // through this.fixes below.
                        List<Fix> fixes;

                        // A repeated name is kept only if it lies at least 50000 (in the units of
                        // Datum.Wgs84.Distance) from every fix of that name kept so far. Example:
                        // a second ABC close to the first is dropped, while one far from all
                        // earlier ABC entries is added both to the per-name list and to the
                        // result.
                        if (fixesByName.TryGetValue(fix.Name, out fixes))
                        {
                            bool closeByExisting = false;
                            var myCoord = fix.Location;

                            // The loop stops at the first close match.
                            for (int i = 0; i < fixes.Count && !closeByExisting; i++)
                            {
                                var otherCoord = fixes[i].Location;
                                closeByExisting = (Datum.Wgs84.Distance(ref otherCoord, ref myCoord) < 50000);
                            }

                            if (!closeByExisting)
                            {
                                fixes.Add(fix);
                                this.fixes.Add(fix);
                            }
                        }
                        else
                        {
                            fixes = new List<Fix>();
                            fixes.Add(fix);

                            this.fixes.Add(fix);

                            fixesByName.Add(fix.Name, fixes);
                        }
                    }
                });

            }
        }

        /// <summary>
        /// Only lines of exactly ten words are used: start id, start latitude, start longitude, end
        /// id, end latitude, end longitude, type, two altitude values in hundreds, and the
        /// dash-joined names. Any other line is skipped.
        /// </summary>
        public void LoadAirways(string path)
        {
            this.LoadDatabase(path, (items) =>
            {
                if (items.Length == 10)
                {
                    Airway airway = new Airway();
                    airway.StartID = items[0];
                    airway.StartLocation = new Coordinate(float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture));
                    airway.EndID = items[3];
                    airway.EndLocation = new Coordinate(float.Parse(items[5], CultureInfo.InvariantCulture), float.Parse(items[4], CultureInfo.InvariantCulture));
                    // Enum.Parse accepts a member name or a number; anything else throws, and
                    // LoadDatabase logs the line as a parsing error and moves on.
                    airway.Type = (AirwayType)Enum.Parse(typeof(AirwayType), items[6]);
                    airway.MaxAltitude = float.Parse(items[7], CultureInfo.InvariantCulture) * 100.0f;
                    airway.MaxAltitude = float.Parse(items[8], CultureInfo.InvariantCulture) * 100.0f;
                    // Example: a last word of V1-V2 gives Names {V1, V2} and Name V1.
                    string[] names = items[9].Split('-');
                    airway.Names = names;
                    airway.Name = names.FirstOrDefault();

                    airways.Add(airway);
                }
            });
        }

        /// <summary>
        /// For each airport, in parallel, takes the airport navaids whose ICAO equals the airport's
        /// and looks for a runway end with the navaid's runway identifier. A matching localizer or
        /// glideslope is stored on the end, reported if its bearing differs from the end heading by
        /// a degree or more, then given the end heading as bearing; a matching marker only counts
        /// as found. Unmatched navaids are reported together, one exception per airport.
        /// </summary>
        public List<Exception> ConnectAirportNavData()
        {
            Console.WriteLine($"Connecting airport navaids...");

            // Iterations run on several threads, so reports go into a concurrent bag.
            ConcurrentBag<Exception> navaidExceptions = new ConcurrentBag<Exception>();

            Parallel.ForEach(airports, (airport) =>
            {

                // GetNavaids scans the whole airportNavaids list, so this step costs airports
                // times airport navaids comparisons.
                IEnumerable<NavaidBase> value = this.GetNavaids(airport);
                List<AirportNavaid> runwayNotFoundNavaids = new List<AirportNavaid>();

                foreach (AirportNavaid navaid in value)
                {
                    // foundRunway stays true only while no runway end has matched this navaid; a
                    // true value after the loops puts the navaid into the not-found report.
                    bool foundRunway = true;
                    foreach (var runway in airport.Runways)
                    {
                        foreach (var runwayEnd in runway.RunwayEnds)
                        {
                            // ReadRunwayEnd strips leading zeros for some files, while navaid
                            // runways keep them. Example: a navaid on 09 meets an end 9; 09
                            // without its first character equals 9, so the navaid's runway becomes
                            // 9 and the equality test just below matches.
                            if (navaid.Runway.StartsWith("0") && navaid.Runway.Remove(0, 1) == runwayEnd.Identifier)
                            {
                                navaid.Runway = runwayEnd.Identifier;
                            }

                            if (runwayEnd.Identifier == navaid.Runway)
                            {
                                if (navaid is Glideslope)
                                {
                                    foundRunway = false;
                                    runwayEnd.Glideslope = (Glideslope)navaid;

                                    // The offset is measured before the bearing is overwritten a
                                    // few lines down; measuring afterwards would always give zero.
                                    if (NavaidMisalignedHeadingException.CalcOffset(runwayEnd, navaid) >= 1)
                                    {
                                        navaidExceptions.Add(new NavaidMisalignedHeadingException(airport, runwayEnd, navaid));
                                    }

                                    // From here on the navaid's bearing is the runway end heading,
                                    // not the value read from the file.
                                    navaid.Bearing = runwayEnd.Heading;
                                }
                                else if (navaid is Localizer)
                                {
                                    foundRunway = false;
                                    runwayEnd.Localizer = (Localizer)navaid;

                                    if (NavaidMisalignedHeadingException.CalcOffset(runwayEnd, navaid) >= 1)
                                    {
                                        navaidExceptions.Add(new NavaidMisalignedHeadingException(airport, runwayEnd, navaid));
                                    }

                                    navaid.Bearing = runwayEnd.Heading;
                                }
                                else if (navaid is Marker)
                                {
                                    foundRunway = false;
                                }

                            }
                        }
                    }

                    if (foundRunway)
                    {
                        runwayNotFoundNavaids.Add(navaid);
                    }
                }

                // One report per airport lists all its unmatched navaids.
                if (runwayNotFoundNavaids.Any())
                {
                    navaidExceptions.Add(new NavaidNotFoundException(airport, runwayNotFoundNavaids));
                }
            });

            return navaidExceptions.ToList();
        }

        /// <summary>
        /// Exact, case-sensitive ICAO match. ReadAirport upper-cases airport ICAOs but navaid ICAOs
        /// are stored as read, so a navaid with a lower-case ICAO matches no airport. The query is
        /// lazy and enumerated once by the caller.
        /// </summary>
        private IEnumerable<NavaidBase> GetNavaids(AirportDefinition airport)
        {
            return airportNavaids.Where(x => x.ICAO == airport.ICAO);
        }

        /// <summary>
        /// Uses the same row-code path as airport files; navaid rows 2 to 9 are dispatched even
        /// with no airport open.
        /// </summary>
        public void LoadNavData(string path)
        {
            LoadDatabase(path, null);
        }

        /// <summary>
        /// Throws KeyNotFoundException if this thread never started a load, and returns null once
        /// its load has finished.
        /// </summary>
        private ParserState CurrentParserState()
        {
            return currentParserState[Thread.CurrentThread];
        }

        /// <summary>
        /// ParserState's constructor opens the file and already reads its first line into
        /// CurrentLine. Each pass handles CurrentLine; handlers mark it consumed with DismissLine,
        /// and a pass that finds it consumed or empty fetches the next line. Shape readers leave
        /// the first line after a shape in CurrentLine, so the next pass processes it instead of
        /// reading past it.
        /// </summary>
        private void LoadDatabase(string fullPath, Action<string[]> lineProcessor)
        {
            ParserState parserState = new ParserState(fullPath);

            currentParserState[Thread.CurrentThread] = parserState;

            while (true)
            {
                // A blank line is an empty string rather than null, so it only triggers a fetch;
                // null from GetNextLine means end of file.
                if (string.IsNullOrEmpty(parserState.CurrentLine))
                {
                    if (parserState.GetNextLine() == null)
                    {
                        break;
                    }
                }

                try
                {
                    // Guards against a fetched line that is itself blank; the next pass then
                    // fetches again.
                    if (!string.IsNullOrEmpty(parserState.CurrentLine))
                    {
                        ProcessLine(parserState, lineProcessor);
                    }
                }
                catch (ParsingException e)
                {
                    lock (Errors)
                    {
                        Errors.Add(e);
                    }

                    // A DuplicateBoundariesException is thrown after ReadShape has already read
                    // past the boundary, so CurrentLine is the next unrelated row and must not be
                    // dismissed.
                    if (!(e is DuplicateBoundariesException))
                    {
                        parserState.DismissLine();
                    }
                    // Clearing the airport makes ProcessLine drop the failing airport's remaining
                    // rows (codes other than 1 to 9) until the next row 1 opens an airport.
                    parserState.Airport = null;
                }
                catch (Exception e)
                {
                    // Any other exception, such as a FormatException from a number parse, is
                    // wrapped so it carries the file name and line number, then handled like a
                    // parsing error.
                    e = new ParsingException(parserState, string.Format("Parsing error! Reason: {0}", e.Message));

                    lock (Errors)
                    {
                        Errors.Add(e as ParsingException);
                    }

                    parserState.DismissLine();
                    parserState.Airport = null;
                }
            }

            parserState.Cleanup();

            // Leaves this thread's key in place with a null value.
            currentParserState[Thread.CurrentThread] = null;
        }

        /// <summary>
        /// Splits on spaces only, dropping empty words; tabs are not separators. A line of only
        /// spaces yields no words and is dismissed.
        /// </summary>
        private void ProcessLine(ParserState parserState, Action<string[]> lineProcessor)
        {
            string[] words = parserState.CurrentLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (words.Length == 0)
            {
                parserState.DismissLine();
                return;
            }

            // With a caller-supplied processor, row codes are ignored and every non-blank line
            // goes to it. If the processor throws, the line is not dismissed here; LoadDatabase's
            // handler does that.
            if (lineProcessor != null)
            {
                lineProcessor(words);
                parserState.DismissLine();
                return;
            }

            int rowCode = 0;
            // A first word that is not an integer leaves rowCode at 0, which no reader handles.
            int.TryParse(words[0], out rowCode);

            // Navaid codes 2 to 9 and airport code 1 always pass; every other code needs an open
            // airport. Example: a row 100 before any row 1, or after a failed airport, is
            // dismissed unread.
            if (
                (rowCode >= 2 && rowCode <= 9) ||
                (rowCode == 1 || (parserState.Airport != null))
            )
            {
                if (Readers.ContainsKey(rowCode))
                {
                    try
                    {
                        Readers[rowCode].Invoke(parserState, words);

                        // Pavement, line and boundary readers have already read ahead through
                        // their node rows, so CurrentLine now holds the row after the shape and is
                        // kept for the next pass; every other reader's line is dismissed.
                        switch (rowCode)
                        {
                            case Constants.CodePavementStart:
                            case Constants.CodeLineStart:
                            case Constants.CodeBoundaryStart:

                                break;
                            default:
                                parserState.DismissLine();
                                break;
                        }
                    }
                    catch (ParsingException e)
                    {
                        throw e;
                    }
                    catch (Exception e)
                    {
                        // Example message: Parsing error while processing rowcode: 100 Reason:
                        // followed by the inner message, all prefixed with file and line by
                        // ParsingException.
                        e = new ParsingException(parserState, string.Format("Parsing error while processing rowcode: {0} Reason: {1}", rowCode, e.Message));
                        throw e;
                    }
                }
                else
                {
                    // A code with no reader is dropped. Codes 16 and 17 also close the current
                    // airport, so the rows after them are dropped until the next row 1.
                    parserState.DismissLine();

                    if (rowCode == 16 || rowCode == 17)
                    {
                        parserState.Airport = null;
                    }
                }
            }
            else
            {
                // Reached for codes outside 1 to 9 while no airport is open.
                parserState.DismissLine();

                if (rowCode == 16 || rowCode == 17)
                {
                    parserState.Airport = null;
                }
            }
        }

        //Airport Navaid Definitions
        private void ReadNDB(ParserState parserState, string[] items)
        {
            // NDB row words: code, latitude, longitude, elevation, frequency, range, a sixth field
            // not read here, identifier, then the name to the end of the line.
            NDB airportNavaid = new NDB();
            ReadNavaidCommonData(items, airportNavaid);
            airportNavaid.Identifier = items[7];
            airportNavaid.Name = PackEnd(items, 8);
            nonAirportNavaids.Add(airportNavaid);
        }

        private void ReadVOR(ParserState parserState, string[] items)
        {
            VOR airportNavaid = new VOR();
            ReadNavaidCommonData(items, airportNavaid);
            // VOR rows use the sixth field as the slaved variation.
            airportNavaid.SlavedVariation = float.Parse(items[6], CultureInfo.InvariantCulture);
            airportNavaid.Identifier = items[7];

            airportNavaid.Name = PackEnd(items, 8);
            nonAirportNavaids.Add(airportNavaid);
        }

        /// <summary>
        /// Words after the common five: bearing, identifier, airport ICAO, runway, then name. The
        /// runway is stored as written, leading zero included; ConnectAirportNavData reconciles it
        /// with runway end identifiers.
        /// </summary>
        private void ReadLocalizer(ParserState parserState, string[] items)
        {
            Localizer airportNavaid = new Localizer();
            ReadNavaidCommonData(items, airportNavaid);
            airportNavaid.Bearing = float.Parse(items[6], CultureInfo.InvariantCulture);
            airportNavaid.Identifier = items[7];
            airportNavaid.ICAO = items[8];
            airportNavaid.Runway = items[9];
            airportNavaid.Name = PackEnd(items, 10);
            airportNavaids.Add(airportNavaid);
        }

        private void ReadGlideslope(ParserState parserState, string[] items)
        {
            Glideslope airportNavaid = new Glideslope();
            ReadNavaidCommonData(items, airportNavaid);
            // The sixth field packs two numbers: its first three characters are the glideslope
            // angle times 100 and the rest is the bearing. Example: 325090.5 gives angle 325 / 100
            // = 3.25 and bearing 90.5. A field shorter than three characters makes Substring
            // throw, which ProcessLine wraps as a parsing error.
            string realGlidelslopeBearing = items[6].Substring(0, 3);
            airportNavaid.GlideSlopeAngle = float.Parse(realGlidelslopeBearing, CultureInfo.InvariantCulture) / 100.0f;
            airportNavaid.Bearing = float.Parse(items[6].Substring(3, items[6].Length - 3), CultureInfo.InvariantCulture);
            airportNavaid.Identifier = items[7];
            airportNavaid.ICAO = items[8];
            airportNavaid.Runway = items[9];
            airportNavaid.Name = PackEnd(items, 10);
            airportNavaids.Add(airportNavaid);
        }

        private void ReadMarker(ParserState parserState, string[] items)
        {
            Marker airportNavaid = new Marker();
            ReadNavaidCommonData(items, airportNavaid);
            airportNavaid.Bearing = float.Parse(items[6], CultureInfo.InvariantCulture);
            airportNavaid.ICAO = items[8];
            airportNavaid.Runway = items[9];
            airportNavaid.Name = PackEnd(items, 10);
            // The row code 7, 8 or 9 is cast straight to MarkerType.
            airportNavaid.Type = (MarkerType)int.Parse(items[0]);
            airportNavaid.Identifier = items[7];
            airportNavaids.Add(airportNavaid);
        }

        /// <summary>
        /// Fills the five fields shared by all navaid rows; Coordinate takes longitude first, hence
        /// items[2] before items[1]. Elevation, frequency and range go through int.Parse with the
        /// current culture, so a value with a decimal point throws.
        /// </summary>
        private void ReadNavaidCommonData(string[] items, NavaidBase navaid)
        {
            navaid.Location = new Coordinate(float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture));
            navaid.Elevation = int.Parse(items[3]);
            navaid.Frequency = int.Parse(items[4]);
            navaid.ReceptionRange = int.Parse(items[5]);
        }

        /// <summary>
        /// Needs an open airport, which ProcessLine guarantees since codes 50 to 56 are only
        /// dispatched then. A code that no case matches leaves FrequencyType at its default.
        /// </summary>
        private void ReadFrequency(ParserState parserState, string[] items)
        {
            Frequency frequency = new Frequency();

            switch (int.Parse(items[0]))
            {
                case Constants .CodeTowerFrequency: frequency.FrequencyType = FrequencyType.Tower; break;
                case Constants .CodeClearanceDeliveryFrequency: frequency.FrequencyType = FrequencyType.ClearanceDelivery; break;
                case Constants .CodeGroundFrequency: frequency.FrequencyType = FrequencyType.Ground; break;
                case Constants .CodeDepartureFrequency: frequency.FrequencyType = FrequencyType.Departure; break;
                case Constants .CodeApproachFrequency: frequency.FrequencyType = FrequencyType.Approach; break;
                case Constants .CodeUnicomFrequency: frequency.FrequencyType = FrequencyType.Unicom; break;
                case Constants .CodeMiscFrequency: frequency.FrequencyType = FrequencyType.Recorded; break;
            }

            // The second word is the frequency as an integer; everything after it is the name.
            frequency.IntegerFrequency = int.Parse(items[1]);

            if (items.Length > 2)
            {
                frequency.Name = PackEnd(items, 2);
            }

            parserState.Airport.ParsedFrequencies.Add(frequency);

            // Any tower frequency marks the airport towered.
            if (frequency.FrequencyType == FrequencyType.Tower)
            {
                parserState.Airport.IsTowered = true;
            }
        }

        private void ReadTaxiwaySigns(ParserState parserState, string[] items)
        {
        }

        private void ReadWindsock(ParserState parserState, string[] items)
        {
            WindSock windSock = new WindSock();
            windSock.Location = new Coordinate(float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture));
            // Lighted only when the fourth word parses to exactly 1.
            windSock.Lighted = (int.Parse(items[3]) == 1);
            parserState.Airport.Windsocks.Add(windSock);
        }

        private void ReadBeacon(ParserState parserState, string[] items)
        {
            Beacon beacon = new Beacon();
            beacon.Location = new Coordinate(float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture));
            // Rejects a non-integer or undeclared enum value; an airport keeps one beacon, so a
            // later beacon row replaces an earlier one.
            beacon.Type = verifyEnumInt<BeconType>(parserState, items, 3);
            parserState.Airport.Beacon = beacon;
        }

        /// <summary>
        /// Turns a centre-point rectangle row into a four-corner pavement: the centre, heading and
        /// length give two end points half a length ahead and behind, and the width pushes each end
        /// out to both sides. Example: heading 90 puts the ends half the converted length along
        /// headings 90 and (180 + 90) % 360 = 270.
        /// </summary>
        private void ReadOldLines(ParserState parserState, string[] items)
        {
            ShapeData<Coordinate> shape = new ShapeData<Coordinate>();

            shape.SurfaceType = verifyEnumInt<SurfaceType>(parserState, items, 10);
            shape.Name = items[3];

            Coordinate startPosition = new Coordinate(float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture));

            float direction = float.Parse(items[4], CultureInfo.InvariantCulture);
            float length = FlightSimUtils.ConvertFeetToMeters(float.Parse(items[5], CultureInfo.InvariantCulture));
            float width = FlightSimUtils.ConvertFeetToMeters(float.Parse(items[8], CultureInfo.InvariantCulture));

            var point1 = GetCoordinate(ref startPosition, direction, (length * 0.5f));
            // Adding 180 modulo 360 keeps the opposite heading within 0 to 360 for headings in
            // that range: 270 becomes 90.
            var point2 = GetCoordinate(ref startPosition, (180.0f + direction) % 360.0f, (length * 0.5f));

            var pts = GetRunwayBounds(point1, point2, width, direction);

            shape.Points.Add(new PathNode<Coordinate>()
            {
                Location = pts[0],
                NodeType = NodeType.Node
            });

            shape.Points.Add(new PathNode<Coordinate>()
            {
                Location = pts[1],
                NodeType = NodeType.Node
            });

            shape.Points.Add(new PathNode<Coordinate>()
            {
                Location = pts[2],
                NodeType = NodeType.Node
            });

            // The last corner is marked as closing the loop back to the first, so the four points
            // form a closed outline.
            shape.Points.Add(new PathNode<Coordinate>()
            {
                Location = pts[3],
                NodeType = NodeType.ImplicitLoopCloseNode
            });

            parserState.Airport.LatLonPavements.Add(shape);
        }

        /// <summary>
        /// Converts start and heading to radians, lets Geodesy.Destination move length along that
        /// heading, and converts the result back to degrees; the returned Coordinate is built
        /// longitude first.
        /// </summary>
        private static Coordinate GetCoordinate(ref Coordinate startPosition, float direction, float length)
        {
            double newLat, newLon;
            Geodesy.Destination(
                MathHelperD.ToRadians(startPosition.Latitude),
                MathHelperD.ToRadians(startPosition.Longitude),
                length, MathHelperD.ToRadians((double)direction),
                out newLat, out newLon);

            return new Coordinate(MathHelperD.ToDegrees(newLon), MathHelperD.ToDegrees(newLat));
        }

        /// <summary>
        /// Offsets both end points half the width to the right (heading + 90) and left (heading -
        /// 90). The corners come back as pt1 right, pt1 left, pt2 left, pt2 right, which walks
        /// around the rectangle so each consecutive pair is an edge, not a diagonal.
        /// </summary>
        private Coordinate[] GetRunwayBounds(Coordinate pt1, Coordinate pt2, float width, float direction)
        {
            pt1.ToVector3();
            pt2.ToVector3();

            float rightDirection = (direction + 90.0f) % 360.0f;
            // C# % keeps the sign of the left operand, so a heading below 90 gives a negative left
            // heading: heading 30 gives right 120 and left -60.
            float leftDirection = (direction - 90.0f) % 360.0f;

            Coordinate newPt1Right = GetCoordinate(ref pt1, rightDirection, (width * 0.5f));
            Coordinate newPt1Left = GetCoordinate(ref pt1, leftDirection, (width * 0.5f));
            Coordinate newPt2Right = GetCoordinate(ref pt2, rightDirection, (width * 0.5f));
            Coordinate newPt2Left = GetCoordinate(ref pt2, leftDirection, (width * 0.5f));

            return new Coordinate[]
            {
                newPt1Right,
                newPt1Left,
                newPt2Left,
                newPt2Right
            };
        }

        /// <summary>
        /// Line rows carry only a name after the code; the words are joined back with single
        /// spaces, and Name stays null when there are none. ReadShape then reads the node rows that
        /// follow.
        /// </summary>
        private void ReadLines(ParserState parserState, string[] items)
        {
            ShapeData<Coordinate> shape = new ShapeData<Coordinate>();

            if (items.Length > 1)
            {
                for (int i = 1; i < items.Length; i++)
                {
                    shape.Name += (items[i] + (i < items.Length - 1 ? " " : string.Empty));
                }
            }

            ReadShape(parserState, shape);
            parserState.Airport.LatLonLines.Add(shape);
        }

        /// <summary>
        /// Pavement row words: surface type, a third field not read here, texture orientation, then
        /// the name.
        /// </summary>
        private void ReadPavement(ParserState parserState, string[] items)
        {
            ShapeData<Coordinate> shape = new ShapeData<Coordinate>();
            shape.SurfaceType = verifyEnumInt<SurfaceType>(parserState, items, 1);
            shape.TextureGrainOrientation = float.Parse(items[3], CultureInfo.InvariantCulture);

            if (items.Length > 4)
            {
                shape.Name = PackEnd(items, 4);
            }

            ReadShape(parserState, shape);

            parserState.Airport.LatLonPavements.Add(shape);
        }

        /// <summary>
        /// An airport keeps the boundary with the most nodes: a new one replaces the stored one
        /// only with strictly more points. Example: stored 40, new 50 replaces it; new 40 or 30
        /// throws DuplicateBoundariesException. The throw comes after ReadShape, so the boundary's
        /// node rows are consumed either way.
        /// </summary>
        private void ReadAirportBoundary(ParserState parserState, string[] items)
        {
            string boundaryName = string.Empty;

            if (items.Length > 1)
            {
                boundaryName = PackEnd(items, 1);
            }

            ShapeData<Coordinate> shape = new ShapeData<Coordinate>();

            ParserAirportDefinition airport = parserState.Airport;

            ReadShape(parserState, shape);

            if ((airport.LatLonBoundaries == null) || (airport.LatLonBoundaries.Points.Count < shape.Points.Count))
            {
                airport.LatLonBoundaries = shape;
            }
            else
            {
                throw new DuplicateBoundariesException(parserState, boundaryName);
            }
        }

        /// <summary>
        /// Adds one point per node row following a shape header. It stops at end of file, at a
        /// blank or spaces-only line, at any row code outside 111 to 116, or right after a 115 or
        /// 116 row. The last line read stays in CurrentLine: an out-of-range row is then dispatched
        /// normally, while a trailing 115 or 116 row reaches ProcessLine as a code with no reader
        /// and is dropped.
        /// </summary>
        private void ReadShape(ParserState parserState, ShapeData<Coordinate> shape)
        {
            while (true)
            {
                string line = parserState.GetNextLine();

                if (string.IsNullOrEmpty(line))
                {
                    break;
                }

                string[] items = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                if (items.Length == 0)
                {
                    break;
                }

                // int.Parse throws on a non-numeric first word; the exception reaches ProcessLine,
                // which wraps it with the header's row code.
                int rowCode = int.Parse(items[0]);

                if (rowCode < 111 || rowCode > 116)
                {
                    break;
                }

                // Node words: code, latitude, longitude, then optional fields that depend on the
                // code.
                Coordinate coord = new Coordinate(double.Parse(items[2], CultureInfo.InvariantCulture), double.Parse(items[1], CultureInfo.InvariantCulture));

                PathNode<Coordinate> pathNode = new PathNode<Coordinate>();
                pathNode.Location = coord;
                shape.Points.Add(pathNode);

                // The node type is the row code cast to NodeType.
                pathNode.NodeType = (NodeType)int.Parse(items[0]);


                // These tests compare the code's text, not rowCode, so a form such as 0111 passes
                // the range check but none of these branches.
                if (string.Compare(items[0], "111") == 0 ||
                    string.Compare(items[0], "113") == 0)
                {
                    // Plain nodes: optional paint line type in word 3 and light type in word 4,
                    // parsed as enum names or numbers.
                    if (items.Length > 3)
                    {
                        pathNode.PaintLineType = (LineType)Enum.Parse(typeof(LineType), items[3]);
                    }

                    if (items.Length > 4)
                    {
                        pathNode.LightsType = (TaxiwayLightType)Enum.Parse(typeof(TaxiwayLightType), items[4]);
                    }
                }
                else if (string.Compare(items[0], "112") == 0 ||
                    string.Compare(items[0], "114") == 0)
                {
                    // Curve nodes: words 3 and 4 are the control point's latitude and longitude,
                    // and the optional line and light types move to words 5 and 6.
                    if (items.Length > 5)
                    {
                        pathNode.PaintLineType = (LineType)Enum.Parse(typeof(LineType), items[5]);
                    }

                    if (items.Length > 6)
                    {
                        pathNode.LightsType = (TaxiwayLightType)Enum.Parse(typeof(TaxiwayLightType), items[6]);
                    }

                    Coordinate ctrlPnt = new Coordinate(double.Parse(items[4], CultureInfo.InvariantCulture), double.Parse(items[3], CultureInfo.InvariantCulture));
                    pathNode.ControlPoint = ctrlPnt;
                }
                else if(string.Compare(items[0], "116") == 0)
                {
                    // A 116 row carries a control point and ends the shape.
                    Coordinate ctrlPnt = new Coordinate(double.Parse(items[4], CultureInfo.InvariantCulture), double.Parse(items[3], CultureInfo.InvariantCulture));
                    pathNode.ControlPoint = ctrlPnt;
                    break;
                }
                else if (string.Compare(items[0], "115") == 0)
                {
                    // A 115 row ends the shape without a control point.
                    break;
                }
                
            }
        }

        private void ReadTaxiRoutes(ParserState parserState, string[] items)
        {
        }

        /// <summary>
        /// Only rows of exactly three words are used, so a value containing a space is dropped.
        /// Example: 1302 city Springfield sets City, while 1302 city New York has four words and
        /// changes nothing. Unknown keys are ignored.
        /// </summary>
        private void ReadAirportMetadata(ParserState parserState, string[] items)
        {

            if (items.Length == 3)
            {
                if (items[1] == "city")
                {
                    parserState.Airport.City = items[2];
                }
                else if (items[1] == "country")
                {
                    parserState.Airport.Country = items[2];
                }
                else if (items[1] == "state")
                {
                    parserState.Airport.State = items[2];
                }
                else if (items[1] == "iata_code")
                {
                    parserState.Airport.IATACode = items[2];
                }
                else if (items[1] == "faa_code")
                {
                    parserState.Airport.FAACode = items[2];
                }
            }
        }

        /// <summary>
        /// Older start location row: latitude, longitude, heading, then name.
        /// </summary>
        private void ReadStartLocation(ParserState parserState, string[] items)
        {
            StartLocation startLocation = new StartLocation();
            startLocation.Location = new Coordinate(float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture));
            startLocation.Orientation = float.Parse(items[3], CultureInfo.InvariantCulture);
            startLocation.Name = PackEnd(items, 4);

            AddStartLocation(parserState, startLocation);
        }

        /// <summary>
        /// Newer start location words: latitude, longitude, heading, start type, pipe-joined
        /// equipment names, then the name. Each equipment name is parsed case-insensitively and its
        /// value OR-ed into one byte, so two names combine their bits.
        /// </summary>
        private void ReadNewStartLocation(ParserState parserState, string[] items)
        {
            byte equipmentType = 0;

            foreach (string equipment in items[5].Split('|'))
            {
                equipmentType |= (byte)Enum.Parse(typeof(RampEquipmentType), equipment, true);
            }

            StartLocation startLocation = new StartLocation();
            startLocation.Location = new Coordinate(float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture));
            startLocation.Orientation = float.Parse(items[3], CultureInfo.InvariantCulture);
            startLocation.StartType = (RampStartType)Enum.Parse(typeof(RampStartType), items[4], true);
            startLocation.EquipmentTypes = equipmentType;
            startLocation.Name = PackEnd(items, 6);

            //The best info here is in the follwoign line {codeStartLocationMeta} RampSize   RampOperationType
            string nextMeta = parserState.PeekNextLine();

            // Peeking does not consume the line, so the metadata row is still read and dispatched
            // by the main loop afterwards.
            if (nextMeta != null)
            {
                string[] subItems = nextMeta.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // The metadata row must start with the codeStartLocationMeta code and carry at
                // least a size and an operation type.
                if (subItems.Length >= 3 && subItems[0] == Constants.codeStartLocationMeta.ToString())
                {
                    RampSize theSize = (RampSize)Enum.Parse(typeof(RampSize), subItems[1], true);
                    // RampSmall is kept; every other size moves up one enum value, capped at 6.
                    // Example: a parsed value of 2 becomes 3, and 6 stays 6 because Math.Min(7, 6)
                    // is 6.
                    startLocation.Size = theSize == RampSize.RampSmall ? RampSize.RampSmall : (RampSize)(Math.Min((int)theSize + 1, 6));
                    startLocation.OperationType = (RampOperationType)Enum.Parse(typeof(RampOperationType), subItems[2], true);
                }
            }

            AddStartLocation(parserState, startLocation);
        }

        /// <summary>
        /// StartLocations and startLocationLine grow together, so index i of one gives the line
        /// number of entry i of the other; FindDupe relies on that.
        /// </summary>
        private void AddStartLocation(ParserState parserState, StartLocation startLocation)
        {
            if (!FindDupe(parserState, startLocation))
            {
                parserState.Airport.StartLocations.Add(startLocation);
                parserState.Airport.startLocationLine.Add(parserState.LineNumber);
            }
        }

        /// <summary>
        /// Compares the new start location with every stored one of the same name (case-sensitive).
        /// Closer than 3 (Datum.Wgs84.Distance units) to one logs an overlap and returns true, so
        /// the caller drops it; a same-name entry farther away logs a name clash but the location
        /// is still kept. Errors are logged directly, so the line is not dismissed early and the
        /// airport stays open.
        /// </summary>
        private bool FindDupe(ParserState parserState, StartLocation startLocation)
        {
            for (int i = 0; i < parserState.Airport.StartLocations.Count; i++)
            {
                StartLocation firstLocation = parserState.Airport.StartLocations[i];
                Coordinate startLocationCoord = startLocation.Location;
                Coordinate firstLocationCoord = firstLocation.Location;

                if (startLocation.Name.Equals(firstLocation.Name))
                {
                    if (Datum.Wgs84.Distance(ref startLocationCoord, ref firstLocationCoord) < 3)
                    {
                        lock (Errors)
                        {
                            Errors.Add(new DuplicateStartingLocationPositionException(parserState, parserState.Airport.StartLocations[i].Name, startLocation.Name, parserState.Airport.startLocationLine[i]));
                        }

                        return true;
                    }
                    else
                    {
                        lock (Errors)
                        {
                            Errors.Add(new DuplicateStartingLocationNameException(parserState, firstLocation.Name, startLocation.Name, parserState.Airport.startLocationLine[i]));
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Words: latitude, longitude, height in feet (times 0.3048 to metres), a field not read,
        /// then the name, of which only the single word at index 5 is kept. A later viewpoint row
        /// replaces the earlier one.
        /// </summary>
        private void ReadViewpoint(ParserState parserState, string[] items)
        {
            Viewpoint viewpoint = new Viewpoint();
            viewpoint.Location = new Coordinate(float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture), float.Parse(items[3], CultureInfo.InvariantCulture) * 0.3048f);
            viewpoint.Name = items.Length >= 6 ? items[5] : string.Empty;
            parserState.Airport.LoadedViewpoint = viewpoint;
        }

        /// <summary>
        /// The optional words depend on the count: 8 words give runway identifier and description,
        /// 7 give only a description, and any other count leaves both empty.
        /// </summary>
        private void ReadLightingObject(ParserState parserState, string[] items)
        {
            LightingObject lightingObject = new LightingObject();
            lightingObject.Location = new Coordinate(float.Parse(items[2], CultureInfo.InvariantCulture), float.Parse(items[1], CultureInfo.InvariantCulture));
            lightingObject.LightingObjectType = verifyEnumInt<LightingObjectType>(parserState, items, 3);
            lightingObject.Orientation = float.Parse(items[4], CultureInfo.InvariantCulture);
            lightingObject.GlideSlope = float.Parse(items[5], CultureInfo.InvariantCulture);
            lightingObject.RunwayIdentifier = (items.Length == 8 ? items[6] : string.Empty);
            lightingObject.Description = (items.Length == 8 ? items[7] : items.Length == 7 ? items[6] : string.Empty);
            parserState.Airport.LightingObjects.Add(lightingObject);
        }

        /// <summary>
        /// Reads one runway end from nine consecutive words starting at offset: identifier,
        /// latitude, longitude, displaced threshold, overrun, markings, lights, touchdown lighting
        /// flag and REIL type.
        /// </summary>
        private RunwayEndDefinition ReadRunwayEnd(ParserState parserState, string[] items, int offset)
        {
            RunwayEndDefinition runwayEnd = new RunwayEndDefinition();
            runwayEnd.Identifier = items[offset];


            // For files whose path contains United States, every leading zero is stripped: 09L
            // becomes 9L, and 00 becomes an empty identifier.
            while (parserState.Filename.Contains("United States") && runwayEnd.Identifier.StartsWith("0"))
            {
                runwayEnd.Identifier = runwayEnd.Identifier.Remove(0, 1);
            }

            runwayEnd.Location = new Coordinate(float.Parse(items[offset + 2], CultureInfo.InvariantCulture), float.Parse(items[offset + 1], CultureInfo.InvariantCulture));

            // An out-of-range end throws before the runway is added, so the whole runway row is
            // rejected and, as a parsing error, the airport is closed.
            if (runwayEnd.Location.Latitude > 90 || runwayEnd.Location.Latitude < -90 ||
                runwayEnd.Location.Longitude > 180 || runwayEnd.Location.Longitude < -180)
            {
                throw new RunwayParsingException(parserState, string.Format("Invalid runway end coordinates for {0} (lat < -90 || lat > 90 || lon < -180 || lon > 180)", runwayEnd.Identifier));
            }

            runwayEnd.DisplacedThreshold = float.Parse(items[offset + 3], CultureInfo.InvariantCulture);
            runwayEnd.Overrun = float.Parse(items[offset + 4], CultureInfo.InvariantCulture);
            runwayEnd.Markings = verifyEnumInt<RunwayMarkingType>(parserState, items, offset + 5);
            runwayEnd.Lights = verifyEnumInt<RunwayLightType>(parserState, items, offset + 6);
            // Any text other than 0 counts as touchdown lighting.
            runwayEnd.TouchdownLighting = (items[offset + 7] != "0");
            runwayEnd.REILType = verifyEnumInt<RunwayEndIdentifierLightType>(parserState, items, offset + 8);

            return runwayEnd;
        }

        /// <summary>
        /// Parses word i as an integer and accepts it only if T declares that value; otherwise
        /// throws a ParsingException naming field, enum, row code and reader without its Read
        /// prefix. Example: a non-integer surface on a runway row gives Field 2 (SurfaceType) of
        /// row code 100 (Runway) should be an integer. The reader is found from items[0], so only
        /// rows with a registered code work.
        /// </summary>
        private T verifyEnumInt<T>(ParserState parserState, string[] items, int i)
        {
            string caller = Readers[int.Parse(items[0])].Method.Name;
            if (caller.StartsWith("Read")) caller = caller.Remove(0, 4);

            int value;

            if (!int.TryParse(items[i], out value))
            {
                throw new ParsingException(parserState, string.Format("Field {0} ({2}) of row code {1} ({3}) should be an integer", i, items[0], typeof(T).Name, caller));
            }

            // Enum.IsDefined only accepts declared values, so a combination of flag values is
            // rejected.
            if (!Enum.IsDefined(typeof(T), value))
            {
                throw new ParsingException(parserState, string.Format("{1} is an invalid value for field {0} ({3}) for row code {2} ({4})", i, value, items[0], typeof(T).Name, caller));
            }

            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// Runway row words: width, surface, shoulder surface, an unread fourth field, centre-line
        /// lights flag, edge lights flag, an unread seventh field, then two runway ends of nine
        /// words each at offsets 8 and 17.
        /// </summary>
        private void ReadRunway(ParserState parserState, string[] items)
        {
            RunwayDefinition runway = new RunwayDefinition();

            runway.RunwayEnds = new RunwayEndDefinition[2];

            runway.Width = (float.Parse(items[1], CultureInfo.InvariantCulture));
            runway.Surface = verifyEnumInt<SurfaceType>(parserState, items, 2);
            runway.ShoulderSurface = verifyEnumInt<ShoulderSurfaceType>(parserState, items, 3);
            runway.HasCenterlineLights = (items[5] != "0");
            runway.HasEdgeLights = (items[6] != "0");
            runway.RunwayEnds[0] = ReadRunwayEnd(parserState, items, 8);
            runway.RunwayEnds[1] = ReadRunwayEnd(parserState, items, 17);

            // Each end's heading is the bearing from that end toward the other.
            float bearing = FlightSimUtils.GetBearing(runway.RunwayEnds[0].Location, runway.RunwayEnds[1].Location);
            runway.RunwayEnds[0].Heading = bearing;

            bearing = FlightSimUtils.GetBearing(runway.RunwayEnds[1].Location, runway.RunwayEnds[0].Location);
            runway.RunwayEnds[1].Heading = bearing;

            // Length is the distance between the two ends converted with
            // ConvertNauticalMilesToMeters; elevation comes from the airport's ElevationInFeet.
            runway.Length = FlightSimUtils.ConvertNauticalMilesToMeters((float)FlightSimUtils.DistanceBetweenCoordinates(runway.RunwayEnds[1].Location, runway.RunwayEnds[0].Location));
            runway.Elevation = (float)parserState.Airport.ElevationInFeet;

            //RunwayEnds must have smaller heading index in array.
            runway.RunwayEnds = runway.RunwayEnds.OrderBy(x => x.Heading).ToArray();

            // Example of the sort above: ends 27 at heading 270 and 9 at heading 90 are stored as
            // [9, 27].
            parserState.Airport.Runways.Add(runway);

            // Recomputes the airport location from every runway end read so far, so after the last
            // runway row it is the mean latitude and longitude of all ends. Example: two runways
            // give four ends, each weighing a quarter.
            int coordCount = 0;
            double avgLat = 0;
            double avgLon = 0;
            double maxAlt = double.MinValue;

            foreach (RunwayDefinition r in parserState.Airport.Runways)
            {
                foreach (RunwayEndDefinition end in r.RunwayEnds)
                {
                    ++coordCount;
                    avgLat += end.Location.Latitude;
                    avgLon += end.Location.Longitude;
                    maxAlt = Math.Max(maxAlt, end.Location.Altitude);
                }
            }

            // The altitude set from row 1 by ReadAirport is kept whenever it is not
            // double.MinValue; the highest end altitude is only a fallback.
            maxAlt = parserState.Airport.Location.Altitude == double.MinValue ? maxAlt : parserState.Airport.Location.Altitude;

            parserState.Airport.Location = new Coordinate(avgLon / (double)coordCount, avgLat / (double)coordCount, maxAlt);
        }

        /// <summary>
        /// Airport header words: elevation in feet, two fields not read, ICAO, then the name.
        /// Example: 1 123 0 0 abcd SOME FIELD gives ICAO ABCD, name Some Field and altitude 123 *
        /// 0.3048 = 37.49 m.
        /// </summary>
        private void ReadAirport(ParserState parserState, string[] items)
        {
            string ICAO = items[4].ToUpper();
            currentICAO = ICAO;
            string name = UpperCaseFirstLetter(PackEnd(items, 5));

            // Cleared first so any failure below leaves no airport open and the previous airport's
            // rows end here.
            parserState.Airport = null;

            // Split drops empty words, so the ICAO word is never blank; the name is empty when the
            // row ends after the ICAO.
            if (string.IsNullOrWhiteSpace(ICAO) || string.IsNullOrWhiteSpace(name))
            {
                throw new ParsingException(parserState, "Invalid Name or ICAO");
            }

            // A repeated ICAO is rejected: the existing airport is made current only so the
            // exception can name it and its file, and LoadDatabase then clears it, so the second
            // definition's rows are dropped.
            parserState.Airport = this.airports.Where(x => x.ICAO == ICAO).FirstOrDefault();

            if (parserState.Airport == null)
            {
                ParserAirportDefinition parserAirportDefinition = new ParserAirportDefinition();
                parserState.Airport = parserAirportDefinition;
                // The airport goes into the bag before its ICAO is set at the end of this method.
                airports.Add(parserAirportDefinition);
                parserAirportDefinition.fileName = parserState.Filename;
                parserAirportDefinition.line = parserState.LineNumber;
                AirportFileNameMap.TryAdd(parserAirportDefinition, parserState.Filename);
            }
            else
            {
                var parserAirportDefinition = parserState.Airport;
                string airportFilename = AirportFileNameMap[parserAirportDefinition];

                throw new ICAORedefinitionException(parserState, airportFilename);
            }

            // Keeps the definition's current longitude and latitude; ReadRunway replaces them once
            // runway rows arrive.
            parserState.Airport.Location = new Coordinate(parserState.Airport.Location.Longitude, parserState.Airport.Location.Latitude, int.Parse(items[1]) * 0.3048f);
            parserState.Airport.ICAO = ICAO;
            parserState.Airport.Name = name;
        }

        /// <summary>
        /// Lower-cases first because ToTitleCase leaves all-caps words unchanged: KENNEDY INTL
        /// becomes Kennedy Intl. It uses the current culture, so results can differ between
        /// machines.
        /// </summary>
        private static string UpperCaseFirstLetter(string original)
        {
            original = original.ToLower();
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(original);
        }

        /// <summary>
        /// Joins words from startIndex to the end with single spaces; a startIndex at or past the
        /// end gives an empty string. Example: words a b c from index 1 give b c.
        /// </summary>
        private static string PackEnd(string[] items, int startIndex)
        {
            StringBuilder packedItems = new StringBuilder();

            for (int j = startIndex; j < items.Length; j++)
            {
                packedItems.AppendFormat("{0} ", items[j]);
            }

            return packedItems.ToString().Trim();
        }

        public string OverridePath { get; set; }

        /// <summary>
        /// Per-file reading state: owns the file and reader, the airport being built, the line
        /// being handled and a one-line lookahead. GetNextLine and PeekNextLine share the
        /// lookahead, so a peeked line is returned by the next GetNextLine instead of being read
        /// again.
        /// </summary>
        private class ParserState
        {
            private FileStream fileStream;
            private StreamReader reader;
            public ParserAirportDefinition Airport;
            private string nextLine;

            public ParserState(string filename)
            {
                Filename = filename;
                LoadFile();
            }

            private void LoadFile()
            {
                nextLine = null;
                // FileShare.Read lets other readers open the same file while it is being parsed.
                fileStream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                reader = new StreamReader(fileStream);
                LineNumber = 0;

                // Reads the first line, so LineNumber is 1 as soon as the state is built.
                GetNextLine();
            }

            public void Cleanup()
            {
                nextLine = null;
                Airport = null;
                LineNumber = 0;
                Filename = null;
                CurrentLine = null;

                if (reader != null)
                {
                    reader.Close();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                }

                reader = null;
                fileStream = null;
            }

            public int LineNumber { get; private set; }
            public string Filename { get; private set; }
            public string CurrentLine { get; private set; }

            /// <summary>
            /// Reads ahead without advancing LineNumber; repeated peeks return the same line.
            /// </summary>
            public string PeekNextLine()
            {
                if (nextLine != null)
                    return nextLine;

                nextLine = reader.ReadLine();

                return nextLine;
            }

            /// <summary>
            /// LineNumber counts every call, including the one that returns null at end of file.
            /// </summary>
            public string GetNextLine()
            {
                LineNumber++;

                if (nextLine != null)
                {
                    CurrentLine = nextLine;
                    nextLine = null;

                    return CurrentLine;
                }

                CurrentLine = reader.ReadLine();

                return CurrentLine;
            }

            /// <summary>
            /// Marks the current line handled; LoadDatabase fetches the next one on its following
            /// pass.
            /// </summary>
            public void DismissLine()
            {
                CurrentLine = null;
            }
        }

        /// <summary>
        /// The message is prefixed with file and line number taken at construction, which for node
        /// rows is the line ReadShape had reached. FriendlyName picks the output file in
        /// DumpErrors.
        /// </summary>
        private class ParsingException : Exception
        {
            public string Filename;
            public int Line;

            public ParsingException(ParserState parserState, string message) : base(string.Format("Parsing error in {0} (line {1}). {2}", parserState.Filename, parserState.LineNumber, message))
            {
                this.Filename = parserState.Filename;
                this.Line = parserState.LineNumber;
            }

            public virtual string FriendlyName
            {
                get { return "Parsing Error"; }
            }
        }

        private class AirportParsingException : ParsingException
        {
            public string ICAO;

            /// <summary>
            /// Requires parserState.Airport to be set, since the airport's ICAO goes into the
            /// message.
            /// </summary>
            public AirportParsingException(ParserState parserState, string message) : base(parserState, string.Format("ICAO: {0}. {1}", parserState.Airport.ICAO, message))
            {
                this.ICAO = parserState.Airport.ICAO;
            }

            public override string FriendlyName
            {
                get { return "Airport Error"; }
            }
        }

        private class ICAORedefinitionException : AirportParsingException
        {
            /// <summary>
            /// Built while Airport points at the first airport of that ICAO, so the message names
            /// that airport's file.
            /// </summary>
            public ICAORedefinitionException(ParserState parserState, string otherFilename) : base(parserState, string.Format("Redefinition of ICAO from {0}.", otherFilename))
            {
            }

            public override string FriendlyName
            {
                get { return "Duplicate Airports"; }
            }
        }

        private class RunwayParsingException : AirportParsingException
        {
            public RunwayParsingException(ParserState parserState, string message) : base(parserState, string.Format("Invalid runway. {0}", message))
            {
            }

            public override string FriendlyName
            {
                get { return "Invalid Runway"; }
            }
        }

        private class DuplicateBoundariesException : AirportParsingException
        {
            public DuplicateBoundariesException(ParserState parserState, string boundaryName) : base(parserState, string.Format("Duplicate Boundary{0}", string.IsNullOrEmpty(boundaryName) ? "" : ": " + boundaryName))
            {
            }

            public override string FriendlyName
            {
                get { return "Duplicate Boundary"; }
            }
        }

        private class DuplicateStartingLocationPositionException : AirportParsingException
        {
            public DuplicateStartingLocationPositionException(ParserState parserState, string originalStartLoc, string dupeStartLoc, int originalLine) : base(parserState, string.Format("Duplicate ramp start location, {0} overlaps {1} originally defined on line {2}", dupeStartLoc, originalStartLoc, originalLine))
            {
            }

            public override string FriendlyName
            {
                get { return "Overlapping Ramp Start"; }
            }
        }

        private class DuplicateStartingLocationNameException : AirportParsingException
        {
            public DuplicateStartingLocationNameException(ParserState parserState, string originalStartLoc, string dupeStartLoc, int originalLine) : base(parserState, string.Format("Duplicate ramp start name: {0} is already defined on line {1}", dupeStartLoc, originalLine))
            {
            }

            public override string FriendlyName
            {
                get { return "Duplicate Ramp Start Name"; }
            }
        }

        /// <summary>
        /// Returned by ConnectAirportNavData rather than stored in Errors; FriendlyName is a plain
        /// field here, not the ParsingException property.
        /// </summary>
        public class NavaidNotFoundException : Exception
        {
            public readonly string FriendlyName = "Navaid Not Found";

            public NavaidNotFoundException(ParserAirportDefinition airport, List<AirportNavaid> notFoundNavaids) : base(FormatError(airport, notFoundNavaids))
            {
            }

            /// <summary>
            /// Lists the airport's runways as LowEnd-HighEnd pairs, then one line per unmatched
            /// navaid with its runway, name and identifier.
            /// </summary>
            private static string FormatError(ParserAirportDefinition airport, List<AirportNavaid> notFoundNavaids)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("Airport {0} whose runways:", airport.ICAO);
                builder.AppendLine();

                foreach (var runway in airport.Runways)
                {
                    builder.AppendFormat("- {0}-{1}", runway.LowEnd.Identifier, runway.HighEnd.Identifier);
                    builder.AppendLine();
                }

                builder.AppendLine();
                builder.AppendFormat("Don't match match with these navaids:");
                builder.AppendLine();

                foreach (var navaid in notFoundNavaids)
                {
                    builder.AppendFormat("Runway number: {0} for navaid name: {1} and identifier: {2}", navaid.Runway, navaid.Name, navaid.Identifier);
                    builder.AppendLine();
                }

                return builder.ToString();
            }
        }

        public class NavaidMisalignedHeadingException : Exception
        {
            /// <summary>
            /// Whole-degree offset computed when the exception is built, before
            /// ConnectAirportNavData overwrites the navaid's bearing.
            /// </summary>
            public int offset;

            public NavaidMisalignedHeadingException(ParserAirportDefinition airport, RunwayEndDefinition end, AirportNavaid navaid) : base(FormatError(airport, end, navaid))
            {
                offset = CalcOffset(end, navaid);
            }

            private static string FormatError(ParserAirportDefinition airport, RunwayEndDefinition end, AirportNavaid navaid)
            {
                StringBuilder builder = new StringBuilder();
                // Bearing and heading print with one decimal; {6} is the whole-degree offset.
                builder.AppendFormat("Name: {0}, Identifier: {1} with true heading {2:0.0}° is {6}° off of airport {3}'s runway {4} true heading of {5:0.0}°.", navaid.Name, navaid.Identifier, navaid.Bearing, airport.ICAO, end.Identifier, end.Heading, CalcOffset(end, navaid));

                return builder.ToString();
            }

            /// <summary>
            /// Smallest angle between navaid bearing and end heading, truncated to whole degrees.
            /// Example: 359 and 1 differ by 358, and |358 - 360| = 2 is smaller, so the offset is
            /// 2; a difference of 0.9 truncates to 0 and is not reported.
            /// </summary>
            public static int CalcOffset(RunwayEndDefinition end, AirportNavaid navaid)
            {
                float offset = Math.Abs(navaid.Bearing - end.Heading);
                return (int)Math.Min(Math.Abs(offset - 360), offset);
            }
        }
    }
}
