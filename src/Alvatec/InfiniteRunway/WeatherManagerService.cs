/*
 * Keeps the simulator's surface weather in step with downloaded real-world reports. A background
 * download fetches oceanic track definitions and a gzip-compressed METAR file, writes the file to
 * disk and indexes each ICAO code to its byte offset; fileLock guards the single reader kept open
 * on it. GetWeatherReport creates cached per-airport reports on demand and queues them, and Update
 * flushes the queue in batches to DownloadWeatherUpdatesQueue, which reads and decodes them on a
 * worker thread. UpdateWeather runs each frame in live mode: it refreshes winds aloft when the
 * position changes enough, and every few seconds ApplyWeather picks nearby decoded airports.
 * MixWeather then blends them into CurrentSituation.Weather, and UpdateAtmosphereInfo pushes the
 * result to the sim atmosphere.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Weather;
using GeoJSON.Net.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// A game component whose Update drives every periodic step here; constructing it once is
	/// enough, because the constructor registers it both as a service and as a component.
	/// </summary>
	public class WeatherManagerService : GameComponent
	{
        /// <summary>
        /// Serialized through data contracts: only the DataMember properties are read from the
        /// downloaded JSON.
        /// </summary>
        [DataContract]
        public class OceanicTrack
        {
            [DataMember]
            public String Name { get; set; }
            [DataMember]
            public String[] Path { get; set; }
            [DataMember]
            public int[] EastLevels { get; set; }
            [DataMember]
            public int[] WestLevels { get; set; }

            /// <summary>
            /// Filled after deserialization by resolving each Path entry; entries that cannot be
            /// resolved are dropped, so this array can be shorter than Path and its indices need
            /// not match.
            /// </summary>
            public IWaypoint[] Waypoints { get; set; }
        }

        /// <summary>
        /// Set true only once a METAR file has been fully indexed, and false again by
        /// ClearWeatherData; it gates queue flushing and switches UpdateWeather between a 20-second
        /// retry and a 600-second refresh.
        /// </summary>
        private bool weatherFileAvailable = false;
        /// <summary>
        /// Set from the GetWorldwideWeather callback; MixWeather reads DataPoints[0] of it, and
        /// Reset clears it.
        /// </summary>
        public Cloud.WeatherDataInfo LastWindsAloftReport { get; set; }
        public Weather.WeatherUtils WeatherUtils = new WeatherUtils();

        /// <summary>
        /// Both the file replacement and the per-report reads take the write lock, because every
        /// read seeks the one shared reader and so changes its position.
        /// </summary>
        private ReaderWriterLockSlim fileLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Prevents a second METAR download from starting while one is running; set and cleared
        /// only in DownloadMetarWeatherData.
        /// </summary>
        private bool weatherDataUpdateInProgress = false;

        private bool fileReady = false;
        private Stream weatherFile;
        /// <summary>
        /// ICAO code to the byte offset of that airport's record in the weather file; cleared and
        /// rebuilt on every download.
        /// </summary>
        private Dictionary<String, int> airportDataOffsets = new Dictionary<string, int>();
        /// <summary>
        /// Nearest airports to the first and last flight plan waypoints; ApplyWeather gives them a
        /// larger runway allowance and GetInfoString tags them.
        /// </summary>
        private AirportDefinition destinationAirport;
        private AirportDefinition departureAirport;
        /// <summary>
        /// Report cache keyed by airport definition Id; entries are created once and refreshed in
        /// place when a new file arrives, so callers may keep references to them.
        /// </summary>
        private Dictionary<uint, WeatherReport> weatherReportsByID;
        /// <summary>
        /// Seconds since the last download finished; starting at float.MaxValue lets the first
        /// eligible UpdateWeather start a download.
        /// </summary>
        private float weatherDownloadUpdateTime = 0;
        /// <summary>
        /// Passed as the force flag to the atmosphere on the first MixWeather after construction or
        /// Reset, then cleared.
        /// </summary>
        private bool firstApply = true;
        private float currentGroundElevation;
        private float entityAltitude; //Meters
        /// <summary>
        /// Position of the user aircraft, or of the camera when there is none, sampled in
        /// UpdateWeather; its Altitude is stored in meters.
        /// </summary>
        private Coordinate entityLocation;
        /// <summary>
        /// Starts as an empty array so readers never see null; a download replaces the whole array
        /// at once.
        /// </summary>
        public OceanicTrack[] OceanicTracks { get; set; } = new OceanicTrack[0];

        /// <summary>
        /// The report cache starts empty and weatherDownloadUpdateTime at float.MaxValue, so the
        /// first UpdateWeather call is already past the download wait.
        /// </summary>
        public WeatherManagerService(Game game) : base(game)
        {
            game.Services.AddService<WeatherManagerService>(this);
            game.Components.Add(this);
            this.weatherReportsByID = new Dictionary<uint, WeatherReport>();
            this.LastAppliedWeatherReport = null;
            this.weatherDownloadUpdateTime = float.MaxValue;
        }
        /// <summary>
        /// Called by UpdateWeather when the flight plan's LastUpdateTime changes. With an empty
        /// plan both airports stay null; with a single waypoint both resolve to the same airport.
        /// </summary>
        private void UpdateFlightPlan()
        {
            //Update departure and destination airports
            departureAirport = null;
            destinationAirport = null;
            var flightPlan = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan;
            if (flightPlan.Waypoints.Count > 0)
            {
                var firstWypt = flightPlan.Waypoints[0];
                var lastWypt = flightPlan.Waypoints[flightPlan.Waypoints.Count - 1];

                departureAirport = SimInterface.Instance.AviationData.GetNearestAirport(firstWypt.Location);
                destinationAirport = SimInterface.Instance.AviationData.GetNearestAirport(lastWypt.Location);
            }
        }

        /// <summary>
        /// Clears per-session state only; the report cache and the open weather file are kept.
        /// Setting lastUpdateLocation to Unknown makes the next UpdateWeather apply weather and
        /// request winds aloft at once, and firstApply makes the next MixWeather force its values.
        /// </summary>
        public void Reset()
        {
            firstApply = true;
            LastWindsAloftReport = null;
            LastAppliedWeatherReport = null;
            lastUpdateLocation = Coordinate.Unknown;
            destinationAirport = null;
            departureAirport = null;
        }

        /// <summary>
        /// Returns at once; the request runs on a pool task and the callback is posted through
        /// Dispatcher.BeginInvoke, so it runs wherever the dispatcher runs. The server Id is
        /// lowercased, or passed as null when there is none.
        /// </summary>
        public void GetAirportDAtis(string icao, Action<String> callback)
        {
            var task = Task.Factory.StartNew(async () => 
            {
                string result = await ApiCall.GetATIS(icao, InfiniteRunwayGame.Instance.CurrentServerInfo.Id?.ToLower());
                Dispatcher.BeginInvoke(() =>
                {
                    callback(result);
                });
            });
        }

        /// <summary>
        /// Returns without work when no weather server is configured or a download is already
        /// running. Otherwise tracks and then the METAR file are fetched on a pool thread.
        /// </summary>
        internal async Task DownloadMetarWeatherData()
        {
            if (String.IsNullOrEmpty(ApiCall.WeatherServer))
                return;

            if (weatherDataUpdateInProgress)
            {
                return;
            }

            weatherDataUpdateInProgress = true;

            await Task.Run(() =>
            {
                try
                {
                    DownloadOceanicTracks();
                    DownloadWeatherFile();
                }
                catch (Exception ioe)
                {
                    // Any exception from either download lands here and marks the weather status
                    // as failed.
                    SystemStatusService.Instance.SetSystemStatus(SystemStatusType.Weather, SystemStatus.Error, "Metar/TAF Service Connection Failed");
                }
                finally
                {
                    // Resetting the timer makes the next periodic download wait its full interval
                    // even after a failure. The write lock is released here only if the current
                    // thread still holds it, so an exception inside the file callback does not
                    // leave the lock taken.
                    weatherDownloadUpdateTime = 0;
                    if (fileLock.IsWriteLockHeld)
                        fileLock.ExitWriteLock();
                    weatherDataUpdateInProgress = false;
                }
            });
        }

        /// <summary>
        /// The callback receives a gzip stream of JSON tracks, decompresses it into memory,
        /// deserializes it and resolves each Path entry through a chain of fallbacks. Any exception
        /// is swallowed, so a failure leaves the previous OceanicTracks in place.
        /// </summary>
        private void DownloadOceanicTracks()
        {
            try
            {
                ApiCall.GetTracks((Stream originalStream) =>
                {
                    MemoryStream ms = new MemoryStream();
                    using (GZipStream decompressionStream = new GZipStream(originalStream, CompressionMode.Decompress))
                        decompressionStream.CopyTo(ms);

                    using (var sr = new StreamReader(ms))
                    {
                        // CopyTo leaves the memory stream at its end, so it must be rewound before
                        // ReadToEnd or the text would be empty.
                        ms.Seek(0, SeekOrigin.Begin);

                        var allTracks = Serializer.DeserializeJsonDataContract<OceanicTrack[]>(sr.ReadToEnd());
                        foreach (var track in allTracks)
                        {
                            var waypts = new List<IWaypoint>();

                            for (int i = 0; i < track.Path.Length; i++)
                            {
                                var point = track.Path[i];
                                IWaypoint wypt = null;
                                // Entries with a slash are read as latitude/longitude with the
                                // longitude negated, so "50/30" becomes latitude 50, longitude
                                // -30.
                                if (point.Contains("/"))
                                {
                                    var coords = point.Split('/');
                                    wypt = new UserWaypoint { Location = new Coordinate(double.Parse(coords[0]), -double.Parse(coords[1])), Name = point };
                                }
                                else {
                                    // Named fixes are looked up with the previous resolved
                                    // waypoint as a location hint, so a name shared by several
                                    // fixes resolves to the one near the track; the first entry
                                    // gets a fixed hint only for that one name and no hint
                                    // otherwise.
                                    UserWaypoint location = null;
                                    if (waypts.Count > 0)
                                    {
                                        location = new UserWaypoint { Location = waypts[waypts.Count - 1].Location };
                                    }
                                    else if (point == "NEEKO")
                                    {
                                        location = new UserWaypoint { Location = new Coordinate(-50, 50) };
                                    }
                                    wypt = InfiniteRunwayCore.Instance.AviationDataManager.FindWaypoint(point, location);
                                }
                                

                                // Fallback for forms like "50N030W": the split is at the first N
                                // or S, the letter kept at the end of each part gives the sign,
                                // and Math.Abs drops any digit sign. "50N030W" gives latPart
                                // "50N", lonPart "030W", so latitude 50 and longitude -30. Without
                                // N or S the latitude part is empty, Last() throws and the catch
                                // leaves the waypoint null.
                                if(wypt == null)
                                {
                                    try
                                    {
                                        var separatorLocation = point.IndexOfAny(new char[] { 'N', 'S' });
                                        var latPart = point.Substring(0, separatorLocation + 1);
                                        var lonPart = point.Substring(separatorLocation + 1, point.Length - separatorLocation - 1);
                                        var latMult = latPart.Last() == 'N' ? 1f : -1f;
                                        var lonMult = lonPart.Last() == 'E' ? 1f : -1f;
                                        latPart = latPart.Substring(0, latPart.Length - 1);
                                        lonPart = lonPart.Substring(0, lonPart.Length - 1);
                                        var lat = Math.Abs(Int32.Parse(latPart));
                                        var lon = Math.Abs(Int32.Parse(lonPart));
                                        wypt = new UserWaypoint { Location = new Coordinate(lat * latMult, lon * lonMult), Name = point };
                                    }catch(Exception e) { }
                                }

                                // Last fallback: the flight plan's own coordinate parser; any
                                // exception from it also leaves the entry unresolved.
                                if (wypt == null)
                                {
                                    try
                                    {
                                        Coordinate coord;
                                        if (FlightPlan.ParseWaypointCoordinates(point, out coord))
                                        {
                                            wypt = new UserWaypoint { Location = coord, Name = point };
                                        }
                                    }
                                    catch (Exception e)
                                    {

                                    }
                                }

                                // Unresolved entries are skipped, so later entries use the last
                                // resolved waypoint as their hint.
                                if (wypt != null)
                                {
                                    waypts.Add(wypt);
                                }
                            }

                            track.Waypoints = waypts.ToArray();
                        }

                        lock (OceanicTracks)
                        {
                            this.OceanicTracks = allTracks;
                        }
                    }
                });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Reader over the on-disk METAR file. It is replaced on every download and disposed by
        /// ClearWeatherData, and its position is shared, so every use must hold fileLock.
        /// </summary>
        public BinaryReader weatherFileStream { get; set; }

        /// <summary>
        /// The decompressed file holds an 8-byte DateTime, a 32-bit record count, all ICAO strings,
        /// then all offsets in the same order. Each offset points to an Int16 length followed by
        /// that many ASCII bytes. The data stays on disk and is read per report later.
        /// </summary>
        private void DownloadWeatherFile()
        {
            ApiCall.GetMetars((Stream originalStream) =>
            {
                // The write lock is held for the whole callback, from replacing the file to the
                // end. Reports are re-queued and weather applied through Dispatcher.
                // DownloadWeatherUpdatesQueue takes the same lock before it seeks in the reader.
                fileLock.EnterWriteLock();

                //Space and scope
                {
                    // The old file and reader are closed first, because the same path is recreated
                    // just below.
                    if (weatherFile != null)
                    {
                        weatherFile.Dispose();
                        weatherFile = null;
                    }

                    if (weatherFileStream != null)
                    {
                        weatherFileStream.Dispose();
                        weatherFileStream = null;
                    }

                    // The incoming stream is rewound before decompression, so it must be seekable.
                    originalStream.Flush();
                    originalStream.Seek(0, SeekOrigin.Begin);

                    // Decompressed straight to disk and then reopened for reading, so the whole
                    // METAR set never has to sit in memory.
                    using (var stream = FileSystem.CreateFile(Path.Combine(FileSystem.ContentRoot, "RawMetarData.bin")))
                    {
                        using (GZipStream decompressionStream = new GZipStream(originalStream, CompressionMode.Decompress))
                        {
                            decompressionStream.CopyTo(stream);
                        }
                    }

                    weatherFile = FileSystem.OpenFile(Path.Combine(FileSystem.ContentRoot, "RawMetarData.bin"));
                    weatherFileStream = new BinaryReader(weatherFile);

                    // Reading the timestamp moves the reader past the header to the record count.
                    var lastUpdate = DateTime.FromBinary(weatherFileStream.ReadInt64());
                    var recordCount = weatherFileStream.ReadInt32();

                    string[] icaosInFile = new string[recordCount];
                    int[] startLocation = new int[recordCount];

                    airportDataOffsets.Clear();
                    for (int i = 0; i < recordCount; ++i)
                    {
                        icaosInFile[i] = weatherFileStream.ReadString();
                    }

                    for (int i = 0; i < recordCount; ++i)
                    {
                        startLocation[i] = weatherFileStream.ReadInt32();
                        // If an ICAO code appears twice, the later offset overwrites the earlier
                        // one.
                        airportDataOffsets[icaosInFile[i]] = startLocation[i];
                    }

                    // Set only after the index is complete, so no queued report is read from a
                    // half-built index.
                    weatherFileAvailable = true;

                    //Find any requests to the first file, and update those reports.
                    Dispatcher.BeginInvoke(() =>
                    {
                        // Runs on the dispatcher. Every report that has already been decoded is
                        // set back to Downloading and queued again, so cached reports pick up the
                        // new data; Unavailable and Unknown reports are not retried.
                        foreach (var report in this.weatherReportsByID.Values)
                        {
                            if (report.Status == WeatherReportStatus.Available)
                            {
                                report.Status = WeatherReportStatus.Downloading;
                                this.GetWeatherReportInternal(report);
                            }
                        }
                    });
                }
                // Weather is applied only when the ATC manager exists, because ApplyWeather reads
                // its nearest-airport list.
                if (InfiniteRunwayCore.Instance.ATCManager != null)
                    Dispatcher.BeginInvoke(ApplyWeather);

                // Status OK here can later be overwritten by MixWeather when no winds aloft data
                // is present.
                SystemStatusService.Instance.SetSystemStatus(SystemStatusType.Weather, SystemStatus.OK);
                weatherDownloadUpdateTime = 0;
                fileLock.ExitWriteLock();
            });
        }

        /// <summary>
        /// Only live, non-replay sessions update weather. The queue is flushed when more than a
        /// second has passed since the last report was queued, because each enqueue restarts the
        /// timer, which batches bursts of requests. After Reset the stopwatch reads zero until the
        /// next enqueue, so an empty queue is not flushed over and over.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (CloudService.LiveMode && !CloudService.ReplayMode)
            {
                this.UpdateWeather((float)gameTime.ElapsedGameTime.TotalSeconds);

                //Space and scope
                if (downloadQueueTimer.ElapsedMilliseconds > 1000 && weatherFileAvailable)
                {
                    DownloadWeatherUpdatesQueue(weatherDownloadQueue.ToArray());
                    downloadQueueTimer.Reset();
                    weatherDownloadQueue.Clear();
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Returns the cached report, or creates one with Downloading status, caches it under the
        /// definition's Id and queues it. Returns null when no airport definition matches the Id. A
        /// newly created report is not yet decoded; its Status becomes Available, Unavailable or
        /// Unknown later on a worker thread.
        /// </summary>
        public WeatherReport GetWeatherReport(uint id)
        {
            WeatherReport report;
            if (!this.weatherReportsByID.TryGetValue(id, out report))
            {
                var definition = InfiniteRunwayCore.Instance.AviationDataManager.AirportDefinitions.GetAirportFromId((int)id);
                if (definition != null)
                {
                    report = new WeatherReport();
                    report.ICAO = definition.ICAO;
                    report.Status = WeatherReportStatus.Downloading;
                    this.weatherReportsByID.Add(definition.Id, report);
                    this.GetWeatherReportInternal(report);
                }
            }

            return report;
        }

        List<WeatherReport> weatherDownloadQueue = new List<WeatherReport>();
        Stopwatch downloadQueueTimer = new Stopwatch();

        /// <summary>
        /// Every enqueue restarts the quiet timer. Once the queue passes 128 entries, the 129th
        /// triggers an immediate flush if a file is loaded; without a file the queue keeps growing
        /// until Update can flush it.
        /// </summary>
        private void GetWeatherReportInternal(WeatherReport report)
        {
            downloadQueueTimer.Restart();
            weatherDownloadQueue.Add(report);

            //Optimization for mass queues, submit the queue if it gets too large.
            if (weatherDownloadQueue.Count > 128)
            {
                if (!weatherFileAvailable)
                    return;

                DownloadWeatherUpdatesQueue(weatherDownloadQueue.ToArray());
                downloadQueueTimer.Reset();
                weatherDownloadQueue.Clear();
            }
        }

        /// <summary>
        /// Gets an array snapshot because callers clear their list right after the call. The work
        /// runs on a pool task and this method returns before decoding ends. Reads happen one after
        /// another because they share the reader's position, and the decoding of the read strings
        /// then runs in parallel, both phases inside the write lock.
        /// </summary>
        private async void DownloadWeatherUpdatesQueue(WeatherReport[] reports)
        {
            if (!weatherFileAvailable)
                return;

            Task.Run(async () => {
                //To fetch a list of weather reports
                var query = new List<WeatherReport>();

                if (reports.Any())
                {
                    fileLock.EnterWriteLock();
                    try
                    {

                    foreach (var report in reports)
                    {
                        int index = 0;
                        // ICAO codes missing from the file are marked Unavailable, and the decode
                        // step below skips them.
                        if (airportDataOffsets.TryGetValue(report.ICAO, out index))
                        {
                            this.weatherFileStream.BaseStream.Seek(index, SeekOrigin.Begin);
                            // Each record is an Int16 byte length followed by that many ASCII
                            // bytes.
                            Int16 length = weatherFileStream.ReadInt16();
                            var bytes = weatherFileStream.ReadBytes(length);
                            var data = Encoding.ASCII.GetString(bytes);
                            report.RawData = data;
                        }
                        else
                        {
                            report.Status = WeatherReportStatus.Unavailable;
                        }
                    }

                    Parallel.ForEach(reports, (report) =>
                    {
                        try
                        {
                            // Only reports still marked Downloading are decoded, which excludes
                            // those just marked Unavailable.
                            if (report.Status == WeatherReportStatus.Downloading)
                            {
                                string icao = String.Empty;

                                Metar metar = new Metar();
                                var split = report.RawData.Split('\n');
                                // When the record has exactly three newline-separated lines only
                                // the middle one is decoded; any other line count is decoded as a
                                // whole.
                                if (split.Length == 3)
                                {
                                    report.RawData = split[1];
                                }

                                // Decoded against the current UTC time. An unset report time after
                                // decoding counts as a failed decode and marks the report
                                // Unavailable.
                                metar.Decode(report.RawData, DateTime.UtcNow);

                                if (metar.reportTimeUTC != default(DateTime))
                                {
                                    report.Altimeter = (float)metar.pressure.Value;
                                    if (!metar.wind.Speed.IsPopulated)
                                    {
                                        report.NoWindInformation = true;
                                    }
                                    // The variable-wind fields are reset before each decode, and
                                    // -1 means no direction range was given.
                                    report.VariableWinds = false;
                                    report.VariableWindsStartDirection = -1;
                                    report.VariableWindsEndDirection = -1;
                                    if (metar.wind.Direction.Text == "Vrb")
                                        report.VariableWinds = true;
                                    if (metar.wind.VarDirBeg.IsPopulated)
                                    {
                                        report.VariableWindsStartDirection = (float)metar.wind.VarDirBeg.Degrees;
                                    }
                                    if (metar.wind.VarDirEnd.IsPopulated)
                                    {
                                        report.VariableWindsEndDirection = (float)metar.wind.VarDirEnd.Degrees;
                                    }
                                    // Direction, speed and gust are truncated to short.
                                    report.WindDirection = (short)metar.wind.Direction.Degrees;
                                    report.WindSpeed = (short)metar.wind.Speed.Value;
                                    report.WindGust = (short)metar.wind.Gust.Value;

                                    report.RawData = metar.metarStr;
                                    report.ReportTimeUTC = metar.reportTimeUTC;
                                    report.Temperature = (float)metar.temperature.Value;
                                    report.DewPoint = (float)metar.dewpoint.Value;

                                    // The cloud array is sized to every listed cloud, but clouds
                                    // without a height are skipped below, so trailing slots can
                                    // stay null; UpdateAtmosphereInfo checks the first entry for
                                    // null.
                                    report.CloudLayers = new CloudLayer[metar.cloudsList.Count];
                                    report.WeatherLayers = new WeatherLayer[metar.weatherList.Count];

                                    int i = 0;
                                    foreach (var weather in metar.weatherList)
                                    {
                                        WeatherLayer layer = new WeatherLayer();

                                        //Severe
                                        if (weather.Precipitation == "TS")
                                            layer.Precipitation = ATC.Precipitation.Thunderstorms;
                                        if (weather.Precipitation == "RA")
                                            layer.Precipitation = ATC.Precipitation.Rain;
                                        if (weather.Precipitation == "DZ")
                                            layer.Precipitation = ATC.Precipitation.Rain;
                                        if (weather.Precipitation == "SN")
                                            layer.Precipitation = ATC.Precipitation.Snow;
                                        if (weather.Precipitation == "SG")
                                            layer.Precipitation = ATC.Precipitation.Snow;
                                        if (weather.Precipitation == "GR")
                                            layer.Precipitation = ATC.Precipitation.Hail;
                                        if (weather.Precipitation == "GS")
                                            layer.Precipitation = ATC.Precipitation.Hail;
                                        if (weather.Precipitation == "PE")
                                            layer.Precipitation = ATC.Precipitation.Hail;
                                        if (weather.Precipitation == "IC")
                                            layer.Precipitation = ATC.Precipitation.Hail;
                                        if (weather.Precipitation == "BR")
                                            layer.Precipitation = ATC.Precipitation.Fog;
                                        if (weather.Precipitation == "FG")
                                            layer.Precipitation = ATC.Precipitation.Fog;

                                        // Every descriptor listed maps to Shallow; any other
                                        // descriptor leaves the default.
                                        if (weather.Descriptor == "MI")
                                            layer.Descriptor = ATC.PrecipitationDescriptor.Shallow;
                                        else if(weather.Descriptor == "PR")
                                            layer.Descriptor = ATC.PrecipitationDescriptor.Shallow;
                                        else if (weather.Descriptor == "BC")
                                            layer.Descriptor = ATC.PrecipitationDescriptor.Shallow;
                                        else if (weather.Descriptor == "DR")
                                            layer.Descriptor = ATC.PrecipitationDescriptor.Shallow;
                                        else if (weather.Descriptor == "BL")
                                            layer.Descriptor = ATC.PrecipitationDescriptor.Shallow;
                                        else if (weather.Descriptor == "SH")
                                            layer.Descriptor = ATC.PrecipitationDescriptor.Shallow;
                                        else if (weather.Descriptor == "TS")
                                            layer.Descriptor = ATC.PrecipitationDescriptor.Shallow;
                                        else if (weather.Descriptor == "FZ")
                                            layer.Descriptor = ATC.PrecipitationDescriptor.Shallow;

                                        report.WeatherLayers[i++] = layer;
                                    }

                                    int j = 0;
                                    foreach (var cloud in metar.cloudsList)
                                    {
                                        // Only clouds with a height become layers.
                                        if (cloud.Height.IsPopulated)
                                        {
                                            CloudLayer layer = null;
                                            if (cloud.Text == "FEW")
                                            {
                                                layer = new CloudLayer();
                                                layer.Coverage = CloudCoverage.Few;
                                                // Feet are converted to meters and truncated to int,
                                                // so 3000 ft becomes 914 m (914.4 truncated).
                                                layer.Floor = (int)FlightSimUtils.ConvertFeetToMeters((float)cloud.Height.Value);
                                            }
                                            else if (cloud.Text == "SCT")
                                            {
                                                layer = new CloudLayer();
                                                layer.Coverage = CloudCoverage.Scattered;
                                                layer.Floor = (int)FlightSimUtils.ConvertFeetToMeters((float)cloud.Height.Value);
                                            }
                                            else if (cloud.Text == "BKN")
                                            {
                                                layer = new CloudLayer();
                                                layer.Coverage = CloudCoverage.Broken;
                                                layer.Floor = (int)FlightSimUtils.ConvertFeetToMeters((float)cloud.Height.Value);
                                            }
                                            else if (cloud.Text == "OVC")
                                            {
                                                layer = new CloudLayer();
                                                layer.Coverage = CloudCoverage.Overcast;
                                                layer.Floor = (int)FlightSimUtils.ConvertFeetToMeters((float)cloud.Height.Value);
                                            }
                                            else if (cloud.Text == "VV")
                                            {
                                                //Vertical visibility?
                                                layer = new CloudLayer();
                                                layer.Coverage = CloudCoverage.Overcast;
                                                layer.Floor = (int)FlightSimUtils.ConvertFeetToMeters((float)cloud.Height.Value);
                                            }
                                            else
                                            {
                                                // Any other cloud code that has a height gives a
                                                // Clear layer with the default floor.
                                                layer = new CloudLayer();
                                                layer.Coverage = CloudCoverage.Clear;
                                            }

                                            if (layer != null)
                                            {
                                                report.CloudLayers[j++] = layer;
                                            }
                                        }
                                    }

                                    // Only the first visibility entry is used; with none, 35000 is
                                    // stored.
                                    if (metar.visibilityList.Any())
                                    {
                                        report.Visibility = (float)metar.visibilityList.First().Value;
                                    }
                                    else
                                    {
                                        report.Visibility = 35000;
                                    }

                                    report.Status = WeatherReportStatus.Available;
                                    report.RawTAF = "NO TAF";
                                }
                                else
                                {
                                    report.Status = WeatherReportStatus.Unavailable;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A decode exception marks the report Unknown, which a later file does
                            // not requeue.
                            report.ReportTimeUTC = DateTime.UtcNow;
                            report.Status = WeatherReportStatus.Unknown;
                        }
                    });
                    }
                    finally
                    {
                        fileLock.ExitWriteLock();
                    }
                }
            });
        }

        public WeatherReport LastAppliedWeatherReport { get; set; }

        /// <summary>
        /// Parallel lists in which one index means one airport; ApplyWeather rebuilds them and
        /// MixWeather and GetInfoString read them.
        /// </summary>
        List<AirportDefinition> nearestAirports = new List<AirportDefinition>();
        List<WeatherReport> foundReports = new List<WeatherReport>();
        List<AirportDefinition> foundAirports = new List<AirportDefinition>();
        List<double> weights = new List<double>();
        List<double> distances = new List<double>();
        DateTime lastFplUpdate = DateTime.MinValue;
        int maxVerticalAirportWeather = 6000; //If above this altitude (feet) don't show weather reports for this airport
        int maxVerticalAirportWind = 2000; //If above this altitude (feet) don't show wind reports for this airport
        int maxDistanceAirportWeather = 10; //If further than this (NM) from airport, don't use reports
        /// <summary>
        /// Gathers candidate airports from the ATC manager, or else the start airport. The first
        /// loop computes each airport's edge distance, meaning its distance minus a runway
        /// allowance, floored at zero. The second loop asks for each airport's report and keeps the
        /// decoded ones with a weight of one over the center distance, so airports 5 and 10 away
        /// get weights 0.2 and 0.1. MixWeather then blends the kept reports.
        /// </summary>
        public void ApplyWeather()
        {
            nearestAirports.Clear();
            if (InfiniteRunwayCore.Instance.ATCManager != null && InfiniteRunwayCore.Instance.ATCManager.NearestAirports != null)
            {
                nearestAirports.AddRange(InfiniteRunwayCore.Instance.ATCManager.NearestAirports);
            }
            else if (InfiniteRunwayCore.Instance.CurrentSituation.StartLocation?.AirportDefinition != null)
            {
                //Fallback if the ATC Manager does not exist (or has no airports yet): the start airport, when there is one
                nearestAirports.Add(InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition);
            }
            if (nearestAirports != null)
            {
                //Update the list of retrieved reports for debug data purposes
                foundAirports.Clear();
                foundReports.Clear();
                weights.Clear();
                distances.Clear();

                double weightSum = 0;
                var airportDistances = new List<double>();

                if (nearestAirports.Any())
                {
                    foreach (var a in nearestAirports)
                    {
                        //Deweight by assumed runway length
                        //So if we are 9nm away from an airport at sea level at night, we might start picking up the weather.
                        float runwayLength = 2.5f; //Gives us 10nm coverage radius on the runway itself.
                        // Departure and destination airports get 10 instead of 2.5, so a
                        // destination 12 away has edge distance 2 while any other airport there
                        // has 9.5.
                        if (departureAirport != null && a.Equals(departureAirport))
                        {
                            runwayLength *= 4;
                        }
                        else if (destinationAirport != null && a.Equals(destinationAirport))
                        {
                            runwayLength *= 4;
                        }

                        double distanceFromAirport = Math.Max(0, FlightSimUtils.DistanceBetweenCoordinates(a.Location, entityLocation) - runwayLength);

                        airportDistances.Add(distanceFromAirport);
                        weightSum += distanceFromAirport;
                    }

                    //Build weights for all the available airports nearby.
                    for (var i = 0; i < nearestAirports.Count; i++)
                    {
                        var a = nearestAirports[i];

                        // Weights use the raw center distance, while the distances list keeps the
                        // edge distance from the first loop; index i matches because the first
                        // loop added one entry per airport in the same order.
                        double distanceFromAirport = FlightSimUtils.DistanceBetweenCoordinates(a.Location, entityLocation);

                        // The airport's report is asked for the first time it is near. Only airports
                        // whose report has already been decoded enter the blend. Others contribute
                        // nothing until their decode finishes.
                        WeatherReport airportWeather = GetWeatherReport(a.Id);
                        if (airportWeather != null)
                        {
                            if (airportWeather.Status == WeatherReportStatus.Available)
                            {
                                //Split space and scope
                                {
                                    double normalizedDistanceFromAirport = (1.0d / distanceFromAirport);

                                    foundAirports.Add(a);
                                    foundReports.Add(airportWeather);
                                    weights.Add(normalizedDistanceFromAirport);
                                    distances.Add(airportDistances[i]);
                                }
                            }
                        }
                    }
                }

                // Clouds are cleared first, so when MixWeather does not set new layers the
                // atmosphere estimates a cloud floor instead of keeping old layers.
                if (InfiniteRunwayCore.Instance.CurrentSituation.Weather != null)
                    InfiniteRunwayCore.Instance.CurrentSituation.Weather.CloudLayers = null;
                MixWeather();

            }
        }

        private void ApplyWorldwideWeatherAsync(WeatherDataInfo pt)
        {
        }

        /// <summary>
        /// Builds one blended report from the found airports, applies it to
        /// CurrentSituation.Weather only within the distance and height limits, lets winds aloft
        /// override it further away, and then pushes everything to the atmosphere. The aircraft or
        /// camera altitude is in feet, matching the ElevationInFeet it is compared with.
        /// </summary>
        private void MixWeather()
        {
            var lastWinds = this.LastWindsAloftReport;

            bool overrideCloudData = false;

            float airportVerticalDiff = float.MaxValue;
            float currentVerticalPos = 0;
            if (UserAircraft.Instance != null && UserAircraft.Instance.State != null)
            {
                currentVerticalPos = UserAircraft.Instance.State.AltitudeMSL;
                var currentPosition = UserAircraft.Instance.State.Location;
            }
            else if (InfiniteRunwayCore.Instance.CurrentCamera != null)
            {
                currentVerticalPos = (float)InfiniteRunwayCore.Instance.CurrentCamera.Altitude;
                var currentPosition = InfiniteRunwayCore.Instance.CurrentCamera.Location;
            }

            WeatherReport cachedReport = null;
            // Surface blending happens only when at least one decoded report was found; otherwise
            // airportVerticalDiff stays at float.MaxValue and the winds aloft branch below always
            // overrides.
            if (this.foundAirports.Count > 0)
            {
                WeatherReport report = new WeatherReport();
                report.ICAO = String.Format("Mixed from {0} airports", this.foundAirports.Count);

                float totalAirports = 0;
                for (var i = 0; i < foundAirports.Count; i++)
                {
                    var weatherReport = foundReports[i];
                    var airportInfo = foundAirports[i];

                    double normalizedDistanceFromAirport = weights[i];
                    double distanceFromAirport = distances[i];

                    // Index 0 is the first found airport in nearest-airport order; its edge
                    // distance and height difference decide which limits apply below.
                    if (i == 0)
                    {
                        // Wind direction is taken from the first airport alone, because averaging
                        // angles would mix across north; so are its clouds and weather.
                        report.WindDirection = weatherReport.WindDirection;
                        report.CloudLayers = weatherReport.CloudLayers;
                        report.WeatherLayers = weatherReport.WeatherLayers;
                        cachedReport = weatherReport;

                        this.distanceFromAirport = (float)distanceFromAirport;
                        airportVerticalDiff = (float)Math.Abs(airportInfo.ElevationInFeet - currentVerticalPos);
                    }

                    // Running weighted sums divided by the total weight below. Temperatures 10 and
                    // 16 at weights 0.2 and 0.1 give (2 + 1.6) / 0.3 = 12.
                    totalAirports += (float)normalizedDistanceFromAirport;

                    report.DewPoint += weatherReport.DewPoint * (float)normalizedDistanceFromAirport;
                    report.Temperature += weatherReport.Temperature * (float)normalizedDistanceFromAirport;
                    report.Visibility += weatherReport.Visibility * (float)normalizedDistanceFromAirport;
                    // Reports without wind add nothing to the wind sums, but their weight still
                    // enters totalAirports. Each weighted wind term is truncated to short before
                    // it is added.
                    if (!weatherReport.NoWindInformation)
                    {
                        report.WindSpeed += (short)(weatherReport.WindSpeed * (float)normalizedDistanceFromAirport);
                        report.WindGust += (short)(weatherReport.WindGust * (float)normalizedDistanceFromAirport);
                    }
                }

                // Within 1.5 of the first airport its own values replace the blend, while the
                // clouds and weather layers come from it in both cases.
                if (this.distanceFromAirport < 1.5)
                {
                    //We are within 1.5nm of the airport, just use the specific weather report.
                    report.DewPoint = cachedReport.DewPoint;
                    report.Temperature = cachedReport.Temperature;
                    report.Visibility = cachedReport.Visibility;
                    report.WindSpeed = cachedReport.WindSpeed;
                    report.WindGust = cachedReport.WindGust;
                }
                else
                {
                    //Blend reports from nearby airports
                    report.DewPoint /= totalAirports;
                    report.Temperature /= totalAirports;
                    report.Visibility /= totalAirports;
                    report.WindSpeed = (short)(report.WindSpeed / totalAirports);
                    report.WindGust = (short)(report.WindGust / totalAirports);
                }

                if (report != null)
                {
                    //Only apply metar data to physx on high altitude.
                    //Filter out certain report types
                    if (this.distanceFromAirport < maxDistanceAirportWeather && airportVerticalDiff < maxVerticalAirportWeather)
                    {
                        if (!report.NoWindInformation)
                        {
                            if (!float.IsNaN(report.WindDirection))
                                InfiniteRunwayCore.Instance.CurrentSituation.Weather.WindDirection = report.WindDirection;
                            if (!float.IsNaN(report.WindSpeed))
                                InfiniteRunwayCore.Instance.CurrentSituation.Weather.WindVelocity = FlightSimUtils.ConvertKnotsToMetersPerSecond(report.WindSpeed);
                            if (!float.IsNaN(report.WindGust))
                                InfiniteRunwayCore.Instance.CurrentSituation.Weather.GustVelocity = FlightSimUtils.ConvertKnotsToMetersPerSecond(report.WindGust);
                        }
                        else {

                            if(lastWinds != null && lastWinds.DataPoints != null && lastWinds.DataPoints.Any())
                            {
                                InfiniteRunwayCore.Instance.CurrentSituation.Weather.WindDirection = (float)lastWinds.DataPoints[0].WindHeading;
                                InfiniteRunwayCore.Instance.CurrentSituation.Weather.WindVelocity = (float)lastWinds.DataPoints[0].WindVelocity;
                                InfiniteRunwayCore.Instance.CurrentSituation.Weather.TurbulenceFactor = (float)lastWinds.DataPoints[0].TurbulenceRatio * 1f;
                            }
                        }

                        //Bump turbulence
                        float windFactor = Math.Min(1, InfiniteRunwayCore.Instance.CurrentSituation.Weather.WindVelocity / FlightSimUtils.ConvertKnotsToMetersPerSecond(20)) * 0.10f;
                        float gustFactor = Math.Min(1, InfiniteRunwayCore.Instance.CurrentSituation.Weather.GustVelocity / FlightSimUtils.ConvertKnotsToMetersPerSecond(50)) * 0.17f;
                        float totalFactor = Math.Min(1, windFactor + gustFactor);
                        InfiniteRunwayCore.Instance.CurrentSituation.Weather.TurbulenceFactor = totalFactor * 1.75f;


                        //Temperature is pretty much regional, sure.
                        if (!float.IsNaN(report.Temperature))
                        {
                            InfiniteRunwayCore.Instance.CurrentSituation.Weather.Temperature = report.Temperature;
                            InfiniteRunwayCore.Instance.CurrentSituation.Weather.SurfaceTemperature = report.Temperature;
                        }

                        if (!float.IsNaN(report.DewPoint))
                        {
                            InfiniteRunwayCore.Instance.CurrentSituation.Weather.DewPoint = report.DewPoint;
                        }

                        // Clouds and weather layers come from the first airport only.
                        InfiniteRunwayCore.Instance.CurrentSituation.Weather.CloudLayers = report.CloudLayers;
                        InfiniteRunwayCore.Instance.CurrentSituation.Weather.WeatherLayers = report.WeatherLayers;
                    }

                    //Handle visibility from 0 to 10,000m. For very clear skies, extend visibility out in the world
                    //so we can see more distant objects. A visibility the user set stays.
                    if (InfiniteRunwayCore.Instance.CurrentSituation.Weather.UseCustomVisibility)
                    {
                    }
                    else if (this.distanceFromAirport < maxDistanceAirportWeather)
                    {
                        // Rounded visibility of 10000 or more is tripled up to 50000, so 10000
                        // gives 30000 and 20000 gives 50000.
                        if (Math.Round(report.Visibility) >= 10000)
                        {
                            //Fancy clear weather viz, increase world spread.
                            InfiniteRunwayCore.Instance.CurrentSituation.Weather.Visibility = Math.Min(50000, report.Visibility * 3);
                        }
                        else
                        {
                            InfiniteRunwayCore.Instance.CurrentSituation.Weather.Visibility = report.Visibility;
                        }

                    }
                    else if (!overrideCloudData)
                    {
                        //Default to being able to see forever.
                        InfiniteRunwayCore.Instance.CurrentSituation.Weather.Visibility = 50000;
                    }
                }

                // If we have upper wind and temp data, try and use it for the surface data.
                InfiniteRunwayCore.Instance.AtmosphereModel.RelativeHumidity = 50;
                // Ground elevation for dewpoint sampling is the nearest airport's altitude in
                // meters, or zero without one; without an aircraft the start airport's elevation
                // is converted from feet.
                if (UserAircraft.Instance != null)
                {
                    currentGroundElevation = UserAircraft.Instance.State.NearestAirport != null ? (float)UserAircraft.Instance.State.NearestAirport.Definition.Location.Altitude : 0;
                    InfiniteRunwayCore.Instance.AtmosphereModel.SetGroundElevationAtDewpointSampling(currentGroundElevation, false);
                }
                else
                {
                    InfiniteRunwayCore.Instance.AtmosphereModel.SetGroundElevationAtDewpointSampling((float)FlightSimUtils.ConvertFeetToMeters(InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition.ElevationInFeet), false);
                }
            }

            //Upper level winds that were downloaded.
            if (lastWinds != null && lastWinds.DataPoints != null && lastWinds.DataPoints.Any())
            {
                //Override everything
                if (this.distanceFromAirport > maxDistanceAirportWeather || airportVerticalDiff > maxVerticalAirportWind)
                {
                    // Winds aloft replace the surface wind, temperature and dew point when the
                    // first airport is more than 10 away or more than 2000 ft away vertically, and
                    // gusts are zeroed. The distance field keeps its last value when no airport
                    // was found.
                    InfiniteRunwayCore.Instance.CurrentSituation.Weather.WindDirection = (float)lastWinds.DataPoints[0].WindHeading;
                    InfiniteRunwayCore.Instance.CurrentSituation.Weather.WindVelocity = (float)lastWinds.DataPoints[0].WindVelocity;
                    InfiniteRunwayCore.Instance.CurrentSituation.Weather.TurbulenceFactor = (float)lastWinds.DataPoints[0].TurbulenceRatio * 1f;
                    InfiniteRunwayCore.Instance.CurrentSituation.Weather.Temperature = lastWinds.DataPoints[0].Temperature;
                    InfiniteRunwayCore.Instance.CurrentSituation.Weather.SurfaceTemperature = lastWinds.DataPoints[0].TemperatureSurface;
                    InfiniteRunwayCore.Instance.CurrentSituation.Weather.DewPoint = lastWinds.DataPoints[0].Dewpoint;
                    InfiniteRunwayCore.Instance.CurrentSituation.Weather.GustVelocity = 0;
                }

                // Humidity comes from the first sample whenever winds aloft data exists, replacing
                // the default of 50 set above.
                InfiniteRunwayCore.Instance.AtmosphereModel.RelativeHumidity = lastWinds.DataPoints[0].RelativeHumidity;

                // All samples go to the atmosphere model, not only the first one.
                InfiniteRunwayCore.Instance.AtmosphereModel.AddWindSamples(lastWinds.DataPoints);
                if (this.distanceFromAirport > maxDistanceAirportWeather)
                {
                    float temp = lastWinds.DataPoints[0].Temperature;
                    float humidity = lastWinds.DataPoints[0].RelativeHumidity;
                    double dewPointEst = temp - (100 - humidity) / 5.0;

                    InfiniteRunwayCore.Instance.CurrentSituation.Weather.Visibility = 50000;
                }

                double currentGroundLevel = UserAircraft.Instance != null && UserAircraft.Instance.State.NearestAirport != null ? UserAircraft.Instance.State.NearestAirport.Definition.Location.Altitude : FlightSimUtils.ConvertFeetToMeters(InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition.ElevationInFeet);
                InfiniteRunwayCore.Instance.AtmosphereModel.SetGroundElevationAtDewpointSampling((float)currentGroundLevel, firstApply);
                SystemStatusService.Instance.SetSystemStatus(SystemStatusType.Weather, SystemStatus.OK);
            }
            else
            {
                // Without winds aloft data the status becomes an error, even after a successful
                // METAR download.
                SystemStatusService.Instance.SetSystemStatus(SystemStatusType.Weather, SystemStatus.Error, "Winds Aloft Weather Connection");
            }

            // firstApply forces the atmosphere values on the first pass only and is cleared right
            // after.
            InfiniteRunwayCore.Instance.AtmosphereModel.ComputeAllParameters = false;
            UpdateAtmosphereInfo(firstApply, currentGroundElevation);
            firstApply = false;
        }

        /// <summary>
        /// Copies the situation weather into the sim atmosphere, passing force through, and then
        /// sets the humidity layer thickness from a cloud floor. The floor comes from the first
        /// cloud layer when there is one, or else from an estimate based on temperature and dew
        /// point.
        /// </summary>
        public void UpdateAtmosphereInfo(bool force = false, float currentGroundElevation = 0f)
        {
            Situation situation = InfiniteRunwayCore.Instance.CurrentSituation;

            var atmosphere = SimInterface.Instance.Atmosphere;

            atmosphere.SetWindDirection(situation.Weather.WindDirection, force);
            // The weather's speeds are in m/s, the atmosphere's in knots.
            atmosphere.SetGustVelocity(FlightSimUtils.ConvertMetersPerSecToKnots(situation.Weather.GustVelocity), force);
            atmosphere.SetTurbulence(situation.Weather.TurbulenceFactor, force);
            atmosphere.SetWindVelocity(FlightSimUtils.ConvertMetersPerSecToKnots(situation.Weather.WindVelocity), force);
            atmosphere.SetCurrentVisibility(situation.Weather.Visibility, force);
            atmosphere.SetCurrentTemperature(situation.Weather.Temperature, force);
            atmosphere.SetSurfaceTemperature(situation.Weather.SurfaceTemperature, force);
            atmosphere.SetDewpoint(situation.Weather.DewPoint, force);
            atmosphere.SetCloudLayers(InfiniteRunwayCore.Instance.CurrentSituation.Weather.CloudLayers);
            atmosphere.SetWeatherLayers(InfiniteRunwayCore.Instance.CurrentSituation.Weather.WeatherLayers);

            float cloudFloor = 0f;
            var layers = InfiniteRunwayCore.Instance.CurrentSituation.Weather.CloudLayers;
            var conditions = InfiniteRunwayCore.Instance.CurrentSituation.Weather.WeatherLayers;
            if (layers != null && layers.Length != 0)
            {
                // Only the first layer counts, and its Ceiling is reported 5000 ft higher.
                var ceiling = layers.First();
                if (ceiling != null)
                {
                    //Slightly lie about cloud movement, announce them at a higher altitude as moca, in 5000 feet.
                    cloudFloor = FlightSimUtils.ConvertFeetToMeters(ceiling.Ceiling + 5000);
                }
            }
            else {
                float aptElevation = 0;
                if (InfiniteRunwayCore.Instance.CurrentAircraft != null && InfiniteRunwayCore.Instance.CurrentAircraft.State.NearestAirport != null)
                {
                    aptElevation = InfiniteRunwayCore.Instance.CurrentAircraft.State.NearestAirport.ElevationInMeters;
                }
                else if (situation != null && situation.StartLocation != null && situation.StartLocation.AirportDefinition != null)
                {
                    aptElevation = (float)FlightSimUtils.ConvertFeetToMeters(situation.StartLocation.AirportDefinition.ElevationInFeet);
                }

                //No cloude layers, attempt to guess by surface temperature and difference, as a rough estimate.
                float diff = situation.Weather.SurfaceTemperature - situation.Weather.DewPoint;

                if (Math.Abs(diff) < 100)
                {
                    cloudFloor = (aptElevation + diff * 152f);
                }

                cloudFloor += FlightSimUtils.ConvertFeetToMeters(1000);

                // A spread of exactly zero replaces the estimate by visibility: above 5000 gives
                // 4000 ft, above 2500 gives 2000 ft, else 1000 ft.
                if (diff == 0)
                {
                    if (situation.Weather.Visibility > 5000)
                        cloudFloor = FlightSimUtils.ConvertFeetToMeters(4000);
                    else if (situation.Weather.Visibility > 2500)
                        cloudFloor = FlightSimUtils.ConvertFeetToMeters(2000);
                    else
                        cloudFloor = FlightSimUtils.ConvertFeetToMeters(1000);
                }
            }

            // A negative floor, for example dew point 10 degrees above temperature at a sea-level
            // airport (-1520 + 304.8 m), falls back to 10000 ft.
            if (cloudFloor < 0)
                cloudFloor = FlightSimUtils.ConvertFeetToMeters(10000);

            atmosphere.SetHumidityLayerThicknessMSL(FlightSimUtils.ConvertMetersToFeet(cloudFloor), force);
        }

        /// <summary>
        /// Debug text built from the parallel lists of the last ApplyWeather call; the distance
        /// shown is the edge distance, with the runway allowance subtracted.
        /// </summary>
        public String GetInfoString()
        {
            StringBuilder results = new StringBuilder();
            results.AppendFormat("Mixed from {0} airports\n", this.foundAirports.Count);
            for (var i = 0; i < this.foundAirports.Count; i++)
            {
                var foundReport = this.foundReports[i];
                var foundAirport = this.foundAirports[i];
                double weight = this.weights[i];
                double distance = this.distances[i];
                results.AppendFormat(" • {0} - {1:#000.00}NM - Weight: {2:#0.00} - Wind: {3:#00} - Vis: {4}", foundAirport.ICAO, distance, weight, foundReport.WindSpeed, foundReport.Visibility);
                if (departureAirport != null && foundAirport.Id == departureAirport.Id)
                {
                    results.AppendFormat(" (Departure)");
                }
                else if (destinationAirport != null && foundAirport.Id == destinationAirport.Id)
                {
                    results.AppendFormat(" (Destination)");
                }
                results.Append("\n");
            }

            results.AppendFormat("Visibility: {0}m", InfiniteRunwayCore.Instance.CurrentSituation.Weather.Visibility);

            return results.ToString();
        }

        DateTime lastGlobalWeatherReportTime = DateTime.MinValue;
        /// <summary>
        /// p is the frame time in seconds. CurrentWeatherUpdateTime is set to 5 on every call, so
        /// ApplyWeather runs every 5 seconds while playing with an ATC manager, or at once when no
        /// update location is known yet.
        /// </summary>
        internal void UpdateWeather(float p)
        {
            CurrentWeatherUpdateTime = 5;
            // Flight plan airports are recomputed only when the plan's LastUpdateTime changes.
            if (InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan != null && InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.LastUpdateTime != this.lastFplUpdate)
            {
                this.UpdateFlightPlan();
                this.lastFplUpdate = InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.LastUpdateTime;
            }

            this.weatherUpdateTime += p;

            if (InfiniteRunwayCore.Instance.ATCManager != null)
            {
                if (InfiniteRunwayCore.Instance.GameState == GameState.Playing)
                {
                    if (this.weatherUpdateTime > this.CurrentWeatherUpdateTime || this.lastUpdateLocation == Coordinate.Unknown)
                    {
                        this.weatherUpdateTime = 0;

                        //Get localizer location
                        if (UserAircraft.Instance != null && UserAircraft.Instance.State != null)
                        {
                            entityLocation = UserAircraft.Instance.State.Location;
                            entityLocation.Altitude = FlightSimUtils.ConvertFeetToMeters(UserAircraft.Instance.State.AltitudeMSL);
                        }
                        else if (InfiniteRunwayCore.Instance.CurrentCamera != null)
                        {
                            entityLocation = InfiniteRunwayCore.Instance.CurrentCamera.Location;
                            entityLocation.Altitude = FlightSimUtils.ConvertFeetToMeters((float)InfiniteRunwayCore.Instance.CurrentCamera.Altitude);
                        }

                        bool updateLocalWeather = false;
                        if (lastUpdateLocation == Coordinate.Unknown)
                        {
                            updateLocalWeather = true;
                        }
                        else
                        {
                            // Winds aloft are requested again after moving more than 10000 m,
                            // after an altitude change of more than 3000 ft (for example climbing
                            // from 1000 to 5000 ft), or after 15 minutes.
                            updateLocalWeather = Coordinate.Distance(lastUpdateLocation, entityLocation) > weatherDownloadRange;
                            if (!updateLocalWeather && FlightSimUtils.ConvertMetersToFeet(Math.Abs(lastUpdateLocation.Altitude - entityLocation.Altitude)) > 3000)
                            {
                                updateLocalWeather = true;
                            }
                        }

                        if ((DateTime.UtcNow - lastGlobalWeatherReportTime).TotalMinutes > 15)
                        {
                            updateLocalWeather = true;
                        }

                        if (updateLocalWeather)
                        {
                            // Time and location are recorded when the request is sent, so a
                            // request that never answers is not retried until another trigger
                            // fires.
                            lastGlobalWeatherReportTime = DateTime.UtcNow;
                            ApiCall.GetWorldwideWeather(entityLocation.Latitude, entityLocation.Longitude, (float)entityLocation.Altitude, (Cloud.WeatherDataInfo pt) =>
                            {
                                LastWindsAloftReport = pt;
                                pt.Time = DateTime.UtcNow.ToLongTimeString();
                                this.LastWindsAloftReport = pt;

                                for (var i = 0; i < pt.DataPoints.Length; i++)
                                {
                                    // Each sample's U and V components become a vector with U
                                    // negated; its length is the speed, so U 3 and V 4 give 5.
                                    Vector3D windDir = new Vector3D(-pt.DataPoints[i].WindU, 0, pt.DataPoints[i].WindV);
                                    pt.DataPoints[i].WindVelocity = windDir.Length();
                                    pt.DataPoints[i].WindHeading = global::RenleLix.Cloud.Multiplayer.Shared.Utils.MultiplayerServerUtils.GetHeading(windDir);
                                }
                            });

                            lastUpdateLocation = entityLocation;
                        }

                        // Uses whatever winds aloft data had arrived before; a reply to the
                        // request sent just above is applied on a later cycle.
                        ApplyWeather();
                    }
                }
            }

            weatherDownloadUpdateTime += p;
            if (!weatherDataUpdateInProgress)
            {
                // Any minute modulo 1 is zero, so a download starts once 600 seconds have passed
                // since the last one finished, or after 20 seconds while no file is loaded. This
                // check sits outside the ATC manager check, and the download is not awaited; the
                // in-progress flag keeps it from starting twice.
                if ((DateTime.Now.Minute % 30 == 0 || DateTime.Now.Minute % 1 == 0) && weatherDownloadUpdateTime > 600 || !weatherFileAvailable && weatherDownloadUpdateTime > 20)
                {
                    DownloadMetarWeatherData();
                }
            }
        }

        /// <summary>
        /// Edge distance of the first blended airport; it keeps its last value when ApplyWeather
        /// finds none.
        /// </summary>
        float distanceFromAirport = float.MaxValue;
        Coordinate lastUpdateLocation = Coordinate.Unknown;
        float weatherUpdateTime = float.MaxValue;
        float DownloadUpdateTime = 60 * 60; //60 minutes.
        /// <summary>
        /// UpdateWeather overwrites this with 5 on every call.
        /// </summary>
        float CurrentWeatherUpdateTime = 10; //10 seconds
        float weatherDownloadRange = 10000; //In meters (not including Y-Axis, so altitude isn't considered).

        /// <summary>
        /// Clears the report cache, then closes the file and reader under the write lock. Marking
        /// the file unavailable makes UpdateWeather start a new download after 20 seconds.
        /// </summary>
        public void ClearWeatherData()
        {
            weatherReportsByID.Clear();
            fileLock.EnterWriteLock();

            if (weatherFile != null)
            {
                weatherFile.Dispose();
                weatherFile = null;
            }

            if (weatherFileStream != null)
            {
                weatherFileStream.Dispose();
                weatherFileStream = null;
            }
            fileLock.ExitWriteLock();
            weatherFileAvailable = false;
        }
    }

}
