// Stand-in for the game's cloud servers: answers on loopback the calls the client makes (ApiCall, AuthManager).
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using Alvatec.Framework;

namespace InfiniteRunway.Server
{
    /// <summary>
    /// Every server address of the client (authentication, configuration, API, weather, purchases) may point at
    /// this one listener: the paths do not overlap. Nobody is subscribed: every token says so.
    /// </summary>
    public class CloudServer
    {
        // ErrorCode values of the client
        const int Ok = 0, UserNotFound = 1, MissingRequestParameters = 2, InvalidToken = 3;
        const int NoSubscription = -1;
        // PurchaseRegistrationResponseCode of the client: no purchase is on record here
        const int NoSubscriptionsFound = 4;
        // ErrorCode.AuthProviderFailure: the password does not match; ResponseMessage codes of the older API
        const int WrongPassword = 4, Created = 0, UsernameTaken = 2, EmailAlreadyInUse = 13;

        class UserRecord
        {
            public Guid Id;
            public string Provider;
            public string Username;
            public string Callsign;
            public string Refresh;
            public string Password;
        }

        readonly HttpListener listener = new HttpListener();
        readonly SymmetricSecurityKey key = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));
        readonly Dictionary<string, UserRecord> usersByLogin = new Dictionary<string, UserRecord>();
        readonly Dictionary<string, UserRecord> usersByRefresh = new Dictionary<string, UserRecord>();
        readonly Dictionary<Guid, UserRecord> usersById = new Dictionary<Guid, UserRecord>();

        public string Address { get; }

        /// <summary>
        /// The flights the online logbook holds: flown in the live sessions or uploaded, answered per user and page.
        /// </summary>
        public List<LogbookFlight> LogbookFlights { get; } = new List<LogbookFlight>();

        /// <summary>
        /// The summaries of the controllers' sessions (in their JSON shape) by session.
        /// </summary>
        public Dictionary<Guid, object> AtcSessionSummaries { get; } = new Dictionary<Guid, object>();

        /// <summary>
        /// The live server (on this machine) whose session API/Sessions lists; none unless one is given.
        /// </summary>
        public LiveServer Live { get; set; }

        /// <summary>
        /// The OpenStreetMap extract the map call answers: empty unless a test gives one.
        /// </summary>
        public string OsmMap { get; set; } = "<osm version=\"0.6\"/>";

        /// <summary>
        /// The weather reports (METARs) held, by station: those of Metars.txt beside the server (one a line,
        /// for the airports of the shipped aviation database) unless a test changes them.
        /// </summary>
        public Dictionary<string, string> Metars { get; } = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Metars.txt"))
            .Where(line => line.Trim().Length > 0).ToDictionary(line => line.Trim().Split(' ')[0], line => line.Trim());

        /// <summary>
        /// The callsigns on offer (the client's CallsignManifest: airlines, general aviation prefixes, suffix ranges).
        /// </summary>
        public string CallsignManifest { get; set; } = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "CallsignManifest.json"));

        readonly string usersFile;
        // The users file and the replies (the logbook's flights) hold their members in fields
        static readonly JsonSerializerOptions FieldsJson = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// With a users file, the users (by their sign-in) are read from it and written to it as they change, so a
        /// sign-in outlives a restart of the server.
        /// </summary>
        public CloudServer(int port, string usersFile = null)
        {
            Address = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Address);
            this.usersFile = usersFile;
            if (usersFile != null && File.Exists(usersFile))
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, UserRecord>>(File.ReadAllText(usersFile), FieldsJson))
                {
                    usersByLogin[pair.Key] = usersById[pair.Value.Id] = pair.Value;
                    if (pair.Value.Refresh != null)
                        usersByRefresh[pair.Value.Refresh] = pair.Value;
                }
        }

        void SaveUsers()
        {
            if (usersFile != null)
                File.WriteAllText(usersFile, JsonSerializer.Serialize(usersByLogin, FieldsJson));
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Answer(context));
                }
            });
        }

        public void Stop()
        {
            listener.Close();
        }

        void Answer(HttpListenerContext context)
        {
            var raw = new MemoryStream();
            context.Request.InputStream.CopyTo(raw);
            string body = Encoding.UTF8.GetString(raw.ToArray());
            string path = context.Request.Url.AbsolutePath.Trim('/');
            int status = 200;
            object reply;

            lock (usersById)
            {
                switch (path.Split('/')[0])
                {
                    case "login":
                    case "register":
                        reply = Login(Parse(body), ref status);
                        break;
                    case "refresh":
                        reply = Refresh(Parse(body), ref status);
                        break;
                    case "update":
                    case "link":
                    case "unlink":
                        reply = Update(path, Parse(body), context.Request.Headers["Authorization"], ref status);
                        break;
                    case "discourse":
                        Discourse(context);
                        return;
                    case "auth":
                        ProviderPage(context);
                        return;
                    case "GlobalConfiguration.aspx":
                        reply = new { Configuration = new[] { new { Key = "AppReviewEnabled", Value = "false" }, new { Key = "ElevationTileSet", Value = "elevation" }, new { Key = "ImageryTileSet", Value = "imagery" } } };
                        break;
                    case "API" when path == "API/CreateUser":
                        reply = CreateUser(Parse(body));
                        break;
                    case "API" when path == "API/Login":
                        reply = PasswordLogin(Parse(body));
                        break;
                    case "API" when path == "API/GetLogbook":
                        reply = Logbook(Parse(body));
                        break;
                    case "API" when path == "API/UploadLogbook":
                        UploadLogbook(Parse(body));
                        reply = new { result = true };
                        break;
                    case "API" when path == "API/RateLogbookEntry":
                        reply = new { result = Rate(Parse(body)) };
                        break;
                    case "users" when path.EndsWith("/grade"):
                        Guid.TryParse(path.Split('/')[1], out var gradedUser);
                        reply = new { gradeDetails = Grade(gradedUser), totalXP = LogbookFlights.Where(f => f.userId == gradedUser).Sum(f => f.xp), atcOperations = 0, atcRank = (int?)null };
                        break;
                    case "API" when path == "API/Sessions":
                        reply = Live == null ? new object[0] : new[] { new { Id = Live.SessionId, Name = "Live", Server = context.Request.Url.Host, ServerRegion = "local", MaxUsers = 100, UserCount = Live.UserCount, Description = "Live server stand-in" } };
                        break;
                    case "PurchaseAPI" when path == "PurchaseAPI/CheckSubscriptionExLogin":
                        reply = new { Code = NoSubscriptionsFound };
                        break;
                    case "API" when path == "API/GetNotams":
                        reply = new object[0];
                        break;
                    case "API" when path == "API/GetATCSessionGroupSummary":
                        reply = Guid.TryParse(Text(Parse(body), "sessionId"), out var session) && AtcSessionSummaries.TryGetValue(session, out var summary)
                            ? new { errorCode = Ok, data = summary } : new { errorCode = MissingRequestParameters, data = (object)null };
                        break;
                    case "API" when path == "API/GetCallSignManifest":
                        reply = Parse(CallsignManifest);
                        break;
                    case "API" when path == "API/GetLastCallSignSuffix":
                        reply = LastCallSignSuffix(Text(Parse(body), "callsign"));
                        break;
                    case "API" when path == "API/GetAircraftVoices":
                        reply = new[] { new { Name = "Default", Language = "en" } };
                        break;
                    case "API" when path == "API/GetPackageManifest":
                        WritePackageManifest(context.Response);
                        return;
                    case "API" when path == "API/UploadAirport":
                        reply = UploadAirport(context.Request.QueryString["icao"], Parse(context.Request.Headers["X-Airport-Upload"]), raw.ToArray());
                        break;
                    case "API" when path == "API/GetAirportPackageVersions":
                        string icao = Text(Parse(body), "icao");
                        reply = airports.Where(a => a.name == icao).Select(a => a.Manifest()).ToArray();
                        break;
                    case "API" when path == "API/GetSceneryManifest":
                        reply = airports.GroupBy(a => a.name).Select(g => g.Last().Manifest()).ToArray();
                        break;
                    case "api" when path == "api/0.6/map":
                        Write(context.Response, Encoding.UTF8.GetBytes(OsmMap));
                        return;
                    case "Packages":
                        WritePackage(context, path.Substring("Packages/".Length));
                        return;
                    case "Airports":
                        var package = airports.FirstOrDefault(a => a.url == path);
                        context.Response.StatusCode = package == null ? 404 : 200;
                        Write(context.Response, package?.package ?? new byte[0]);
                        return;
                    case "tiles" when path.StartsWith("tiles/aviation/"):
                        WriteAviationTile(context.Response, path.Split('/'));
                        return;
                    case "tiles":
                        WriteTile(context.Response, path.Split('/'));
                        return;
                    case "Weather" when path == "Weather/GetMetars":
                        WriteMetars(context.Response);
                        return;
                    case "Weather" when path == "Weather/GetTracks":
                        WriteGzip(context.Response, Encoding.UTF8.GetBytes("[]"));
                        return;
                    case "Weather" when path == "Weather/GetATIS":
                        Write(context.Response, Encoding.UTF8.GetBytes(Atis(Text(Parse(body), "icao"))));
                        return;
                    case "Weather" when path == "Weather/GetWorldwideWeather":
                        reply = new { dataPoints = new object[0], queryTimeMS = 0, currentWeatherFile = "" };
                        break;
                    default:
                        status = 404;
                        reply = new { errorCode = MissingRequestParameters };
                        break;
                }
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            Write(context.Response, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, FieldsJson)));
        }

        /// <summary>
        /// The forum sign-in: discourse/url gives the sign-in page, which at once sends the browser back to
        /// redirectTo with a payload that signs in as the forum user of this computer.
        /// </summary>
        void Discourse(HttpListenerContext context)
        {
            string redirectTo = context.Request.QueryString["redirectTo"];
            if (context.Request.Url.AbsolutePath.EndsWith("/url"))
            {
                byte[] data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(Address + "discourse/sso?redirectTo=" + Uri.EscapeDataString(redirectTo)));
                context.Response.OutputStream.Write(data, 0, data.Length);
            }
            else
            {
                context.Response.Redirect(redirectTo + "?payload=forum-" + Environment.UserName);
            }
            context.Response.Close();
        }

        /// <summary>
        /// A provider's sign-in page (auth/app: Google or Facebook, auth/authorize: Apple): the user of this computer
        /// signs in at once and the browser goes back to the app's address with the state it was given.
        /// </summary>
        void ProviderPage(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string payload = "social-" + Environment.UserName;
            context.Response.Redirect((query["redirectTo"] ?? query["redirect_uri"]) + "?source=google&payload=" + payload + "&code=" + payload + "&state=" + query["state"]);
            context.Response.Close();
        }

        /// <summary>
        /// The last suffix issued with an airline's callsign: the highest number after its ICAO code among the users'
        /// callsigns, -1 when none has one.
        /// </summary>
        int LastCallSignSuffix(string callsign)
        {
            var airline = Parse(CallsignManifest).GetProperty("airline").EnumerateArray().FirstOrDefault(a => Text(a, "callsign") == callsign);
            string icao = Text(airline, "airlineIcao") ?? callsign;
            return usersById.Values.Select(u => u.Callsign ?? "").Where(c => c.StartsWith(icao) && c.Length > icao.Length && c.Substring(icao.Length).All(char.IsDigit))
                .Select(c => int.Parse(c.Substring(icao.Length))).DefaultIfEmpty(-1).Max();
        }

        static JsonElement Parse(string body)
        {
            return string.IsNullOrEmpty(body) ? default : JsonDocument.Parse(body).RootElement;
        }

        static string Text(JsonElement request, string name)
        {
            if (request.ValueKind != JsonValueKind.Object)
                return null;

            foreach (var property in request.EnumerateObject())
                if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                    return property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.ToString();

            return null;
        }

        /// <summary>
        /// LoginMethod 0 (None) is an anonymous session; a provider's access token finds or creates that user;
        /// store receipts cannot be verified here, so they find nobody.
        /// </summary>
        object Login(JsonElement request, ref int status)
        {
            string method = Text(request, "LoginMethod") ?? "0";
            string socialToken = Text(request, "SocialAccessToken");

            if (method == "0")
                return new { access = Token(null), refresh = (string)null, errorCode = Ok };

            if (string.IsNullOrEmpty(socialToken))
            {
                status = 404;
                return new { errorCode = UserNotFound };
            }

            string login = method + ":" + socialToken;
            if (!usersByLogin.TryGetValue(login, out var user))
            {
                user = new UserRecord { Id = Guid.NewGuid(), Provider = method };
                user.Username = "pilot" + user.Id.ToString("N").Substring(0, 6);
                user.Callsign = user.Username.ToUpperInvariant();
                usersByLogin[login] = user;
                usersById[user.Id] = user;
            }

            return Tokens(user);
        }

        /// <summary>
        /// The older API's e-mail accounts: the password is kept as the client signs in with it, the base64 of
        /// the SHA-256 of its UTF-16 text.
        /// </summary>
        object CreateUser(JsonElement request)
        {
            string email = Text(request, "Email"), name = Text(request, "DisplayName");

            if (usersByLogin.ContainsKey("email:" + email))
                return new { Code = EmailAlreadyInUse };
            if (usersById.Values.Any(u => u.Username == name))
                return new { Code = UsernameTaken };

            var user = new UserRecord { Id = Guid.NewGuid(), Provider = "DBLogin", Username = name, Callsign = (name ?? "").ToUpperInvariant() };
            user.Password = Convert.ToBase64String(SHA256.HashData(Encoding.Unicode.GetBytes(Text(request, "Password"))));
            usersByLogin["email:" + email] = user;
            usersById[user.Id] = user;
            SaveUsers();
            return new { Code = Created, UserID = user.Id.ToString(), DisplayName = name, CallSign = user.Callsign };
        }

        object PasswordLogin(JsonElement request)
        {
            if (!usersByLogin.TryGetValue("email:" + Text(request, "login"), out var user))
                return new { errorCode = UserNotFound };
            if (user.Password != Text(request, "password"))
                return new { errorCode = WrongPassword };

            return Tokens(user);
        }

        object Refresh(JsonElement request, ref int status)
        {
            string refresh = Text(request, "RefreshToken");

            if (refresh == null || !usersByRefresh.TryGetValue(refresh, out var user))
            {
                status = 401;
                return new { errorCode = InvalidToken };
            }

            return Tokens(user);
        }

        object Update(string path, JsonElement request, string authorization, ref int status)
        {
            UserRecord user = null;
            string[] parts = path.Split('/');

            if (authorization != null && authorization.StartsWith("Bearer ") && parts.Length == 2 && Guid.TryParse(parts[1], out var id))
            {
                var claims = new JwtSecurityToken(authorization.Substring(7)).Claims;
                if (claims.Any(c => c.Type == "usi" && c.Value == id.ToString()))
                    usersById.TryGetValue(id, out user);
            }

            if (user == null)
            {
                status = 401;
                return new { errorCode = InvalidToken };
            }

            user.Callsign = Text(request, "callsign") ?? user.Callsign;
            string username = Text(request, "username");
            if (!string.IsNullOrEmpty(username))
                user.Username = username;
            return Tokens(user);
        }

        object Tokens(UserRecord user)
        {
            if (user.Refresh == null)
            {
                user.Refresh = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
                usersByRefresh[user.Refresh] = user;
            }

            SaveUsers();
            return new { access = Token(user), refresh = user.Refresh, errorCode = Ok };
        }

        /// <summary>
        /// Claim names are the client's AuthClaims: usi user id, us username, cs call sign, li login id, r roles,
        /// sst subscription status (negative: none).
        /// </summary>
        string Token(UserRecord user)
        {
            var claims = new List<Claim>();

            if (user != null)
            {
                claims.Add(new Claim("usi", user.Id.ToString()));
                claims.Add(new Claim("us", user.Username));
                claims.Add(new Claim("cs", user.Callsign));
                claims.Add(new Claim("li", user.Provider + ":" + user.Id.ToString("N")));
                claims.Add(new Claim("r", ""));
                claims.Add(new Claim("sst", NoSubscription.ToString()));
            }

            var token = new JwtSecurityToken("cloud-stand-in", "client", claims, DateTime.UtcNow, DateTime.UtcNow.AddHours(1),
                new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>
        /// A flight of the online logbook in its JSON shape (the client's OnlineLogbookEntry): created and updated
        /// are when it began and ended; its rating gives its XP, violations, landings and day and night hours.
        /// </summary>
        public class LogbookFlight
        {
            public Guid id = Guid.NewGuid(), userId, aircraftId;
            public DateTime created, updated;
            public string callsign, originAirport, destinationAirport;
            public double dayTime, nightTime, totalTime;
            public int landingCount, xp, violationCount;
        }

        const int LogbookPageSize = 10;

        /// <summary>
        /// Keeps a flight that a live session flew.
        /// </summary>
        public void Record(LogbookFlight flight)
        {
            lock (usersById)
                LogbookFlights.Add(flight);
        }

        /// <summary>
        /// The user's flights, the latest first, a page at a time; pages count from 1.
        /// </summary>
        object Logbook(JsonElement request)
        {
            Guid.TryParse(Text(request, "userId"), out var user);
            int.TryParse(Text(request, "page"), out int page);
            var flights = LogbookFlights.Where(f => f.userId == user).OrderByDescending(f => f.created).ToList();
            return new { pageIndex = page, totalPages = (flights.Count + LogbookPageSize - 1) / LogbookPageSize, totalCount = flights.Count,
                data = flights.Skip((page - 1) * LogbookPageSize).Take(LogbookPageSize) };
        }

        /// <summary>
        /// The client sends its whole logbook each time: a flight of the user's already held (by its date) is
        /// not added again.
        /// </summary>
        void UploadLogbook(JsonElement entries)
        {
            foreach (var entry in entries.EnumerateArray())
            {
                var flight = new LogbookFlight
                {
                    created = entry.GetProperty("Date").GetDateTime(), aircraftId = entry.GetProperty("AircraftID").GetGuid(),
                    originAirport = Text(entry, "OriginAirport"), destinationAirport = Text(entry, "DestinationAirport"), landingCount = entry.GetProperty("LandingCount").GetInt32(),
                    dayTime = entry.GetProperty("DayTime").GetDouble(), nightTime = entry.GetProperty("NightTime").GetDouble(), totalTime = entry.GetProperty("TotalTime").GetDouble()
                };
                Guid.TryParse(Text(entry, "UserID"), out flight.userId);
                if (!LogbookFlights.Any(f => f.userId == flight.userId && f.created == flight.created))
                    LogbookFlights.Add(flight);
            }
        }

        /// <summary>
        /// A flight's rating (the client's FlightRatingResults) is kept on the user's flight it names.
        /// </summary>
        bool Rate(JsonElement rating)
        {
            Guid.TryParse(Text(rating, "FlightID"), out var id);
            Guid.TryParse(Text(rating, "UserID"), out var user);
            var flight = LogbookFlights.FirstOrDefault(f => f.id == id && f.userId == user);
            if (flight == null)
                return false;

            flight.xp = (int)rating.GetProperty("Rating").GetSingle();
            flight.violationCount = rating.GetProperty("ViolationCount").GetInt32();
            flight.landingCount = rating.GetProperty("LandingCount").GetInt32();
            flight.dayTime = TimeSpan.Parse(Text(rating, "DayTime")).TotalHours;
            flight.nightTime = TimeSpan.Parse(Text(rating, "NightTime")).TotalHours;
            return true;
        }

        static readonly string[] OperatorSigns = { ">", "<", ">=", "<=", "=" };

        /// <summary>
        /// The user's grades (the client's GradeConfiguration): the grade table beside the server (Grades.json), each
        /// rule's user value worked out from the user's flights (Property names a flight's field to add up, or
        /// "flights" to count them; times in hours show as h:mm) and compared with its reference by its definition's
        /// operator (the client's RuleOperator). The user holds the last grade whose rules all pass, the first while none does.
        /// </summary>
        JsonNode Grade(Guid user)
        {
            var flights = LogbookFlights.Where(f => f.userId == user).ToList();
            var table = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Grades.json")));
            Func<string, double, string> format = (property, value) => property.EndsWith("Time") ? (int)value + TimeSpan.FromHours(value).ToString(@"\:mm") : value.ToString();
            int gradeIndex = 0;
            foreach (var grade in table["Grades"].AsArray())
            {
                bool passed = true;
                foreach (var rule in grade["Rules"].AsArray())
                {
                    var definition = table["RuleDefinitions"][(int)rule["RuleIndex"]];
                    string property = (string)definition["Property"];
                    int op = (int)definition["Operator"];
                    double value = property == "flights" ? flights.Count : flights.Sum(f => Convert.ToDouble(typeof(LogbookFlight).GetField(property).GetValue(f)));
                    double reference = (double)rule["ReferenceValue"];
                    bool pass = op == 0 ? value > reference : op == 1 ? value < reference : op == 2 ? value >= reference : op == 3 ? value <= reference : value == reference;
                    rule["UserValue"] = value;
                    rule["State"] = pass ? 1 : 0;
                    rule["UserValueString"] = format(property, value);
                    rule["ReferenceValueString"] = OperatorSigns[op] + " " + format(property, reference);
                    passed &= pass;
                }
                grade["State"] = passed ? 1 : 0;
                if (passed)
                    gradeIndex = (int)grade["Index"];
            }
            table["GradeIndex"] = gradeIndex;
            return table;
        }

        /// <summary>
        /// An uploaded airport package: the first of an airport is its original, later ones are published.
        /// </summary>
        class AirportVersion
        {
            public Guid id = Guid.NewGuid();
            public string name, url, changelog;
            public DateTime uploaded = DateTime.UtcNow;
            public int status;
            public byte[] package;

            public object Manifest()
            {
                return new { id, name, url, changelog, uploaded, status };
            }
        }

        // AirportPackageStatus of the client
        const int Original = 6, Published = 7;
        readonly List<AirportVersion> airports = new List<AirportVersion>();

        object UploadAirport(string icao, JsonElement request, byte[] package)
        {
            var version = new AirportVersion { name = icao, changelog = Text(request, "changelog"), package = package };
            version.url = "Airports/" + version.id;
            version.status = airports.Any(a => a.name == icao) ? Published : Original;
            airports.Add(version);
            return new { sceneryEdit = version.Manifest(), errorCode = Ok };
        }

        /// <summary>
        /// The packages held, one folder each under Packages/ beside the server: its Package.json is its entry in the
        /// manifest, its other files are the package, zipped.
        /// </summary>
        static IEnumerable<(Dictionary<string, JsonElement> entry, string folder)> HeldPackages()
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Packages");
            return Directory.GetDirectories(root).OrderBy(folder => folder)
                .Select(folder => (JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(Path.Combine(folder, "Package.json"))), folder));
        }

        static byte[] Zip(string folder)
        {
            var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Where(f => Path.GetFileName(f) != "Package.json").OrderBy(f => f))
                    archive.CreateEntryFromFile(file, Path.GetRelativePath(folder, file));
            return zip.ToArray();
        }

        /// <summary>
        /// The client reads the package manifest gzip-compressed: the packages held in the lists of their type (the
        /// client's PackageType: model, livery, sound, configuration), each with the size of its zip.
        /// </summary>
        static void WritePackageManifest(HttpListenerResponse response)
        {
            string[] lists = { "ModelPackages", "LiveryPackages", "SoundPackages", "ConfigurationPackages", "SharedPackages" };
            var manifest = lists.ToDictionary(list => list, list => new List<object>());
            foreach (var (entry, folder) in HeldPackages())
            {
                var item = entry.ToDictionary(property => property.Key, property => (object)property.Value);
                item["Size"] = Zip(folder).Length;
                manifest[lists[entry["Type"].GetInt32()]].Add(item);
            }

            WriteGzip(response, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(manifest)));
        }

        /// <summary>
        /// A package as PackageManager asks for it, Packages/{ID}_v{Version}.zip: HEAD gives its Content-Length
        /// alone, GET the zip.
        /// </summary>
        static void WritePackage(HttpListenerContext context, string name)
        {
            var (_, folder) = HeldPackages().FirstOrDefault(p => string.Equals(name, p.entry["ID"].GetString() + "_v" + p.entry["Version"].GetInt32() + ".zip", StringComparison.OrdinalIgnoreCase));
            byte[] zip = folder == null ? new byte[0] : Zip(folder);
            context.Response.StatusCode = folder == null ? 404 : 200;
            context.Response.ContentType = "application/zip";
            context.Response.ContentLength64 = zip.Length;
            if (context.Request.HttpMethod == "HEAD")
                context.Response.Close();
            else
                Write(context.Response, zip);
        }

        /// <summary>
        /// The METAR file: its time, the number of stations held, their ICAO codes, the offsets of their reports,
        /// then each report (its length in bytes, then its ASCII text).
        /// </summary>
        void WriteMetars(HttpListenerResponse response)
        {
            var file = new MemoryStream();
            using (var writer = new BinaryWriter(file))
            {
                string[] stations = Metars.Keys.ToArray();
                writer.Write(DateTime.UtcNow.ToBinary());
                writer.Write(stations.Length);
                foreach (string icao in stations)
                    writer.Write(icao);
                long offsets = file.Position;
                file.Position += 4 * stations.Length;
                var starts = new int[stations.Length];
                for (int i = 0; i < stations.Length; i++)
                {
                    starts[i] = (int)file.Position;
                    byte[] report = Encoding.ASCII.GetBytes(Metars[stations[i]]);
                    writer.Write((short)report.Length);
                    writer.Write(report);
                }
                file.Position = offsets;
                foreach (int start in starts)
                    writer.Write(start);
            }
            WriteGzip(response, file.ToArray());
        }

        /// <summary>
        /// A station's ATIS reads out the report held for it; a station without one has none.
        /// </summary>
        string Atis(string icao)
        {
            return icao != null && Metars.TryGetValue(icao.ToUpperInvariant(), out string metar) ? "ATIS " + metar : "";
        }

        // The planet's tile sizes (its elevation and imagery samplers) and the ground's colour (RGB 565)
        const int ElevationTileSize = 64, ImageryTileSize = 256;
        const ushort GroundColour = (12 << 11) | (26 << 5) | 8;

        /// <summary>
        /// A tile of the tile sets the global configuration names (tiles/{tileset}/{face}/{level}/{x}/{y}), made
        /// for the request as the planet reads it, one LZ4 block: the world is flat at sea level under one ground
        /// colour. An elevation tile is its lowest and highest height (floats) and a ushort per sample between
        /// them; an imagery tile is DXT1, 8 bytes per 4 x 4 pixels (two colours and their indices).
        /// </summary>
        static void WriteTile(HttpListenerResponse response, string[] request)
        {
            var tile = new MemoryStream();
            using (var writer = new BinaryWriter(tile))
            {
                if (request.Length != 6 || !request.Skip(2).All(n => int.TryParse(n, out _)))
                    response.StatusCode = 404;
                else if (request[1] == "elevation")
                {
                    writer.Write(0f);
                    writer.Write(0f);
                    writer.Write(new byte[ElevationTileSize * ElevationTileSize * 2]);
                }
                else if (request[1] == "imagery")
                    for (int block = 0; block < ImageryTileSize / 4 * (ImageryTileSize / 4); block++)
                    {
                        writer.Write(GroundColour);
                        writer.Write(GroundColour);
                        writer.Write(0u);
                    }
                else
                    response.StatusCode = 404;
            }

            byte[] content = tile.ToArray(), encoded = new byte[K4os.Compression.LZ4.LZ4Codec.MaximumOutputSize(content.Length)];
            int length = content.Length == 0 ? 0 : K4os.Compression.LZ4.LZ4Codec.Encode(content, 0, content.Length, encoded, 0, encoded.Length);
            Write(response, encoded.Take(length).ToArray());
        }

        // The aviation tiles' vertices: face units times this, from the tile's centre
        const int AviationTileMultiplier = 1 << 30;

        /// <summary>
        /// A tile of the aviation vector tile set (tiles/aviation/{face}/{level}/{x}/{y}) made from the airports of the
        /// aviation database the game ships (Content/aviation.db beside the server), as VectorTileFetcher reads it: the
        /// tile's length, then the tile in one LZ4 block. Each airport in the tile is a point of the map items layer
        /// with its id, ICAO code and icon (towered or not); the other layers are empty. A tile without an airport is
        /// not found (404), which the game keeps as empty.
        /// </summary>
        static void WriteAviationTile(HttpListenerResponse response, string[] request)
        {
            int[] key = request.Skip(2).Select(n => int.TryParse(n, out int value) ? value : -1).ToArray();
            var vertices = new List<int>();
            var values = new List<object>();
            using (var file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Content", "aviation.db")))
            {
                var airports = new Alvatec.InfiniteRunway.AviationDataManager.AirportDefinitionProvider(new DatabaseFilesystem(file));
                for (int id = 0; key.Length == 4 && key.Min() >= 0 && id < airports.AirportCount; id++)
                {
                    var airport = airports.GetAirportFromId(id);
                    Geodesy.LatlonToCubeface(airport.Location.LatitudeRad, airport.Location.LongitudeRad, out int face, out double u, out double v);
                    double size = 1.0 / (1 << key[1]);
                    if (face == key[0] && (int)(u / size) == key[2] && (int)(v / size) == key[3])
                    {
                        vertices.Add((int)Math.Round((u - (key[2] + 0.5) * size) * AviationTileMultiplier));
                        vertices.Add((int)Math.Round((v - (key[3] + 0.5) * size) * AviationTileMultiplier));
                        values.AddRange(new object[] { (uint)id, airport.ICAO, (int)(airport.IsTowered ? IconType.ToweredAirport : IconType.NonToweredAirport) });
                    }
                }
            }

            if (values.Count == 0)
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }
            int count = values.Count / 3;
            var layers = Enumerable.Range(0, (int)VectorLayer.Layers.Total).Select(layer => new VectorLayer { AttributeValues = new object[0] }).ToArray();
            layers[(int)VectorLayer.Layers.MapItems] = new VectorLayer
            {
                Vertices = vertices.ToArray(),
                Commands = Enumerable.Repeat(VectorLayer.CommandType.MoveTo, count).ToArray(),
                CommandOffsets = Enumerable.Repeat(1u, count).ToArray(),
                AttributeKeys = new[] { (byte)VectorDataAttribute.Id, (byte)VectorDataAttribute.Name, (byte)VectorDataAttribute.IconType },
                AttributeValues = values.ToArray(),
                Attributes = Enumerable.Range(0, values.Count).SelectMany(value => new[] { (uint)(value % 3), (uint)value }).ToArray(),
                AttributeOffsets = Enumerable.Repeat(6u, count).ToArray()
            };
            var tile = new MemoryStream();
            Serializer.Serialize(tile, new VectorTile { Layers = layers, Multiplier = AviationTileMultiplier });
            byte[] content = tile.ToArray(), encoded = new byte[K4os.Compression.LZ4.LZ4Codec.MaximumOutputSize(content.Length)];
            int length = K4os.Compression.LZ4.LZ4Codec.Encode(content, 0, content.Length, encoded, 0, encoded.Length);
            Write(response, BitConverter.GetBytes(content.Length).Concat(encoded.Take(length)).ToArray());
        }

        static void WriteGzip(HttpListenerResponse response, byte[] content)
        {
            using (var compressed = new MemoryStream())
            {
                using (var gzip = new GZipStream(compressed, CompressionMode.Compress))
                    gzip.Write(content, 0, content.Length);

                response.ContentType = "application/gzip";
                Write(response, compressed.ToArray());
            }
        }

        static void Write(HttpListenerResponse response, byte[] data)
        {
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }
    }
}
