/*
 * Connects the game to its cloud services: each call serializes a request with Newtonsoft.Json,
 * posts it and deserializes the reply, many of them with NewtonsoftEnumConverter.ConverterOptions.
 * Text replies go through SendWebRequest and byte replies through GetMap, and both take their
 * HttpClient from the shared httpClients cache, keyed by base address. Calls that build a full URL
 * themselves use the single callClient instead. Server addresses are read from
 * ApplicationSettings.Instance on every access, so a changed setting applies to the next call.
 * Login replaces the shared CurrentLoginResponse, and CheckSubscriptionExLogin then fills two of
 * its fields, so that order keeps the subscription data.
 */
using System;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.ATC.Utils;
using Alvatec.InfiniteRunway.Cloud;
using RenleLix.DataTypes;
using Newtonsoft.Json;
using System.Diagnostics;


namespace Alvatec.InfiniteRunway
{
	public partial class ApiCall
	{
		/// <summary>
		/// Every server is reached at the address the settings give (ApplicationSettings.CloudServer,
		/// kept in Settings.json); the paths of the calls do not overlap.
		/// </summary>
		public static string GlobalConfigServer => ApplicationSettings.Instance.CloudServer;

		public static string ApiServer => ApplicationSettings.Instance.CloudServer;

		public static string WeatherServer => ApplicationSettings.Instance.CloudServer;

		public static string WorldwideWeatherServer => ApplicationSettings.Instance.CloudServer;

		public static string TokenServer => ApplicationSettings.Instance.CloudServer;

		public static string PurchaseServer => ApplicationSettings.Instance.CloudServer;

		public static string IAPServer => ApplicationSettings.Instance.CloudServer;

		public static string AuthenticationServer => ApplicationSettings.Instance.CloudServer;

		/// <summary>
		/// LiveServer is the only address here taken from a setting other than CloudServer.
		/// </summary>
		public static string LiveServer => ApplicationSettings.Instance.LiveServer;

		public static string SessionConfigurationServer => ApplicationSettings.Instance.CloudServer;

		/// <summary>
		/// Holds an empty LoginResponse rather than null until Login runs. Login swaps in a whole
		/// new object, which drops any fields CheckSubscriptionExLogin had set on the old one.
		/// </summary>
		public static LoginResponse CurrentLoginResponse = new LoginResponse();

		public static ConcurrentDictionary<string, APICallStats> APIStatistics = new ConcurrentDictionary<string, APICallStats>();
		/// <summary>
		/// Filled lazily by SendWebRequest and GetMap, one client per base address, and never
		/// emptied, so later requests to the same address reuse that client. Each client's
		/// BaseAddress is fixed when it is created, which is why endpoints passed to those methods
		/// are relative paths.
		/// </summary>
		private static Dictionary<string, HttpClient> httpClients = new Dictionary<string, HttpClient>();
		/// <summary>
		/// Cookie handling is off. This client has no BaseAddress, so its callers concatenate the
		/// server address and path themselves.
		/// </summary>
		private static readonly HttpClient callClient = new HttpClient(new HttpClientHandler { UseCookies = false });

		const string TimeZoneInfoRequestString = "GetTimeZone.aspx?latitude={0}&longitude={1}&currentTime={2}";

		/// <summary>
		/// Writes req to the request body as JSON with default serializer settings. When req is
		/// null the request stream is never opened and no body is written.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SendData<T>(WebRequest request, T req)
		{
			if (req != null)
			{
				using (var writer = request.GetRequestStream())
				using (StreamWriter sw = new StreamWriter(writer))
				using (JsonTextWriter jw = new JsonTextWriter(sw))
				{
					JsonSerializer ser = JsonSerializer.Create();
					ser.Serialize(jw, req);
					// Pushes JSON still buffered in the JsonTextWriter and StreamWriter out to the
					// request stream before the using blocks dispose them.
					jw.Flush();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AddWindSamplePoints(double latitude, double longitude, float altitude, List<AtmosphereDataRequest> requests)
		{
			// Below 3000 the offset is 0 and altitude is kept as given. Otherwise the offset is
			// 25000 and 3000 is taken off altitude, so an input of 35000 works with offset 25000
			// and altitude 32000. Exactly 3000 gives offset 25000 and altitude 0.
			var flOffset = 25000;
			// Account for altitudes < 3000 AGL
			if (altitude < 3000) flOffset = 0; else altitude -= 3000;

			// Altitudes below this take 4 points
			const float LowerAltitudeLimit = 25000;
			const float FL180Limit = 18000;
			const float FL100Limit = 10000;

			const double DegreesPerMileLatitude = 1.0 / 60;
			const double DegreesPerMileLongitude = DegreesPerMileLatitude * 1.544;

			double distanceMultiplier;

			// Compared after the 3000 subtraction above. For example, 27000 becomes 24000, which
			// is under the limit and takes 1.25, while 35000 becomes 32000 and takes 1.5.
			if (altitude < LowerAltitudeLimit)
				distanceMultiplier = 1.25f;
			else
				distanceMultiplier = 1.5f;

			var l2 = latitude;
			var n2 = longitude;

			const int steps = 3;

			// Three steps, each starting from the point the previous step produced and adding 2 to
			// 4 requests for that point. Input 35000 yields 4 per step (12 in all), and input 2000
			// yields 2 per step (6 in all).
			for (int i = 1; i <= steps; i++)
			{
				var l1 = l2;
				var n1 = n2;

				// l1/n1 and l2/n2 hold the same point at this moment, because both were just
				// copied from the previous result.
				var v = WindDirection.UntendedHeading(l1, n1, l2, n2);
				var distance = distanceMultiplier * WindDirection.LatLonDistance(l1, n1, l2, n2);

				// The heading is converted from degrees to radians. Its sine moves the latitude
				// and its cosine moves the longitude, with the distance turned into degrees by the
				// two per-mile constants.
				l2 = l1 + (Math.Sin(v * Math.PI / 180) * distance * DegreesPerMileLatitude);
				n2 = n1 + (Math.Cos(v * Math.PI / 180) * distance * DegreesPerMileLongitude);

				var point = new PointInfo { Latitude = l2, Longitude = n2 };

				// The first request at each point uses 10 + i, giving 11, 12 and 13 for the three
				// steps.
				requests.Add(new AtmosphereDataRequest
				{
					Altitude = 10 + i * 1,
					Point = point
				});

				// Grows with the step. With offset 25000 and altitude 32000 this gives 57000,
				// 89000 and 121000. With offset 0 and altitude 2000 it gives 2000, 4000 and 6000.
				requests.Add(new AtmosphereDataRequest
				{
					Altitude = (int)(flOffset + i * altitude),
					Point = point
				});

				// The test uses the reduced altitude, and the value sent uses only the offset.
				// With offset 25000 it is (25000 + 18000) / 2 = 21500 at every step.
				if (altitude >= FL180Limit)
				{
					requests.Add(new AtmosphereDataRequest
					{
						Altitude = (int)((flOffset + FL180Limit) / 2),
						Point = point
					});
				}

				// With offset 25000 this gives (25000 + 10000) / 2 = 17500. A reduced altitude of
				// 18000 or more therefore adds both this request and the one above.
				if (altitude >= FL100Limit)
				{
					requests.Add(new AtmosphereDataRequest
					{
						Altitude = (int)((flOffset + FL100Limit) / 2),
						Point = point
					});
				}
			}
		}

		/// <summary>
		/// Round the coordinate to only 2 decimal points
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static void RoundCoordinate(ref double latitude, ref double longitude)
		{
			// Math.Round's default midpoint rule rounds to even, so 47.45678 becomes 47.46 and
			// 0.125 becomes 0.12. Positions that differ only past the second decimal produce
			// identical request bodies.
			latitude = Math.Round(latitude, 2);
			longitude = Math.Round(longitude, 2);
		}

        /// <summary>
        /// Declared async void, so callers get no task to await. The server's reply is only written
        /// to the debug output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static async void SendTimingStats(SystemTimingItem[] timings)
        {
            string postData = Newtonsoft.Json.JsonConvert.SerializeObject(new SystemTimings { Items = timings });

            var res = await SendWebRequest(PurchaseServer, "PurchaseAPI/SendTimingStats", postData);
            Debug.WriteLine(res);
        }

#region LAUNCH
        /// <summary>
        /// When tokenInfo is given, its token, names and email replace the arguments. GooglePlay
        /// keeps the caller's login, while the other two token providers send login as null. Any
        /// other provider in tokenInfo leaves the arguments untouched. overwriteConfig is always
        /// true. The parsed reply replaces CurrentLoginResponse before it is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<LoginResponse> Login(Cloud.oAuthAccessTokenInfo tokenInfo, string login, string password, AuthProvider provider = AuthProvider.DBLogin, string firstname = null, string lastname = null, string email = null)
        {
            if (tokenInfo != null)
            {
                if (tokenInfo.Provider == AuthProvider.GooglePlay)
                {
                    password = tokenInfo.AccessToken;
                    firstname = tokenInfo.FirstName;
                    lastname = tokenInfo.LastName;
                    email = tokenInfo.Email;
                    provider = AuthProvider.GooglePlay;
                }
                else if ((tokenInfo.Provider == AuthProvider.Facebook) ||
                    (tokenInfo.Provider == AuthProvider.GoogleSignIn))
                {
                    password = tokenInfo.AccessToken;
                    firstname = tokenInfo.FirstName;
                    lastname = tokenInfo.LastName;
                    email = tokenInfo.Email;
                    provider = tokenInfo.Provider;
                    login = null;
                }
            }

			var request = new Cloud.LoginRequest { login = login, password = password, type = provider, overwriteConfig = true };

			var postData = Newtonsoft.Json.JsonConvert.SerializeObject(request);
			string jsonResponse = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/Login", postData);

			var loginResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResponse>(jsonResponse, NewtonsoftEnumConverter.ConverterOptions);
			ApiCall.CurrentLoginResponse = loginResponse;
			return loginResponse;
		}
        public static async Task<SessionInfo[]> GetSessions(SessionsRequest sessionsRequest)
        {
            var postData = Newtonsoft.Json.JsonConvert.SerializeObject(sessionsRequest);
            string jsonResponse = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/Sessions", postData);

            return Newtonsoft.Json.JsonConvert.DeserializeObject<SessionInfo[]>(jsonResponse, NewtonsoftEnumConverter.ConverterOptions);
        }
#endregion
#region GEO

        /// <summary>
        /// Posts postData as UTF-8 JSON to endPoint on baseAddress and returns the entire response
        /// body as bytes. The status code plays no part in the result.
        /// </summary>
        public static async Task<byte[]> GetMap(string baseAddress, string postData, string endPoint)
        {
            HttpClient client;

            if (httpClients.ContainsKey(baseAddress))
            {
                client = httpClients[baseAddress];
            }
            else
            {
                client = new HttpClient(new HttpClientHandler
                {
                    AllowAutoRedirect = true
                });
                // Relative endpoints resolve against this by URI rules. A base ending in "/app/"
                // keeps the app segment in front of "API/Login", while a base ending in "/app" has
                // that segment replaced by it.
                client.BaseAddress = new Uri(baseAddress);

                httpClients.Add(baseAddress, client);
            }

            var method = new HttpMethod("POST");
            var request = new HttpRequestMessage(method, endPoint)
            {
                Content = new StringContent(postData, Encoding.UTF8, "application/json")
            };

            var response = await client.SendAsync(request);
            var stream = await response.Content.ReadAsStreamAsync();

            // The body is copied into memory so the caller gets a complete array. ToArray returns
            // only the bytes written, not the buffer's spare capacity.
            using (var writer = new MemoryStream())
            {
                stream.CopyTo(writer);
                writer.Flush();

                return writer.ToArray();
            }
        }

#endregion
#region SECONDARY
        /// <summary>
        /// Shares the httpClients cache with GetMap. A null postData is sent as an empty body. The
        /// reply is returned as text whatever its status code, and callers deserialize it
        /// themselves.
        /// </summary>
        public static async Task<string> SendWebRequest(string baseAddress, string endPoint, string postData)
        {
			HttpClient client;

			if (httpClients.ContainsKey(baseAddress))
			{
				client = httpClients[baseAddress];
			}
			else
			{
				client = new HttpClient(new HttpClientHandler
				{
					AllowAutoRedirect = true
				});
				client.BaseAddress = new Uri(baseAddress);

				httpClients.Add(baseAddress, client);
			}
			var method = new HttpMethod("POST");
			var request = new HttpRequestMessage(method, endPoint)
			{
				Content = new StringContent(postData ?? string.Empty, Encoding.UTF8, "application/json")
			};

			var response = await client.SendAsync(request);
			var stream = await response.Content.ReadAsStreamAsync();

			// Disposing the reader also disposes the response stream it wraps.
			using (var source = new StreamReader(stream))
			{
				return source.ReadToEnd();
			}
        }

        /// <summary>
        /// Posts the JSON body to server + method; with authenticate the current access token goes
        /// along as a bearer token. Returns null when the server cannot be reached.
        /// </summary>
        public static async Task<HttpResponseMessage> CallMethod(string server, string method, string body, bool authenticate = true)
        {
            // The URL is plain concatenation. The separator between server and method must
            // therefore come from one of them, or the path is glued together.
            var request = new HttpRequestMessage(HttpMethod.Post, server + method)
            {
                Content = new StringContent(body ?? string.Empty, Encoding.UTF8, "application/json")
            };

            if (authenticate)
            {
                // A token is fetched from AuthManager on every call and awaited before the request
                // is sent.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await InfiniteRunwayGame.Instance.AuthManager.GetAccessToken());
            }

            try
            {
                // Only HttpRequestException is turned into null. Error statuses come back as a
                // normal response for the caller to inspect, and other exceptions, such as the
                // cancellation a timeout raises, propagate.
                return await callClient.SendAsync(request);
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// The gzip-compressed JSON manifest of the airplane packages.
        /// </summary>
        public static async Task<byte[]> GetPackageManifest()
        {
            // Posts an empty JSON object. The bytes are returned still compressed, and unpacking
            // them is left to the caller.
            return await GetMap(ApiServer, "{}", "API/GetPackageManifest");
        }

        /// <summary>
        /// The zipped airport package at the manifest's address on the cloud server.
        /// </summary>
        public static async Task<Stream> DownloadAirportPackage(string url)
        {
            // url is appended to ApiServer as is, so it must be a path relative to that address.
            return await callClient.GetStreamAsync(ApiServer + url);
        }

        /// <summary>
        /// The uploaded airport packages, newest version of each.
        /// </summary>
        public static async Task<AirportFileManifest[]> GetSceneryManifest()
        {
            // The null body reaches the server as an empty one, through SendWebRequest's null
            // handling.
            string response = await SendWebRequest(ApiServer, "API/GetSceneryManifest", null);
            return JsonConvert.DeserializeObject<AirportFileManifest[]>(response);
        }

        /// <summary>
        /// The OpenStreetMap data (OSM XML) within the box, by the map call of the OSM API.
        /// </summary>
        public static async Task<Stream> DownloadOSM(double minLongitude, double minLatitude, double maxLongitude, double maxLatitude)
        {
            // InvariantCulture keeps the decimal point as '.', whatever the device culture. A
            // culture writing 8.5 as "8,5" would otherwise add commas to the comma-separated bbox.
            // The order is min longitude, min latitude, max longitude, max latitude.
            return await callClient.GetStreamAsync(ApiServer + string.Format(System.Globalization.CultureInfo.InvariantCulture, "api/0.6/map?bbox={0},{1},{2},{3}", minLongitude, minLatitude, maxLongitude, maxLatitude));
        }

        /// <summary>
        /// Every uploaded version of the airport's package.
        /// </summary>
        public static async Task<AirportFileManifest[]> GetAirportPackageVersions(string icao)
        {
            // The anonymous object serializes as a single property named icao.
            string response = await SendWebRequest(ApiServer, "API/GetAirportPackageVersions", JsonConvert.SerializeObject(new { icao }));
            return JsonConvert.DeserializeObject<AirportFileManifest[]>(response);
        }

        /// <summary>
        /// Sends the zipped airport package; the server answers the manifest of the new version.
        /// </summary>
        public static async Task<AirportFileManifest> UploadAirport(string icao, Stream package, string changelog, bool is3D)
        {
            // The package stream is sent as the raw request body, while the changelog and the 3D
            // flag travel as JSON in the X-Airport-Upload header. The ICAO code is escaped for the
            // query string.
            var content = new StreamContent(package);
            content.Headers.Add("X-Airport-Upload", JsonConvert.SerializeObject(new { changelog, is3D }));
            var response = await callClient.PostAsync(ApiServer + "API/UploadAirport?icao=" + Uri.EscapeDataString(icao), content);
            // The reply is read as a JSON object, and only its sceneryEdit property is converted
            // into the returned manifest.
            var upload = Newtonsoft.Json.Linq.JObject.Parse(await response.Content.ReadAsStringAsync());
            return upload["sceneryEdit"].ToObject<AirportFileManifest>();
        }

        /// <summary>
        /// The user's profile picture at the avatar template's path, 128 pixels wide; null when
        /// there is none.
        /// </summary>
        public static async Task<Stream> DownloadUserProfileImage(string avatarTemplate)
        {
            try
            {
                // The "{size}" placeholder in the template is replaced with 128 before the path is
                // appended to ApiServer.
                var response = await callClient.GetAsync(ApiServer + avatarTemplate.Replace("{size}", "128"));
                // A non-success status gives null. On success the caller receives the content
                // stream and owns it.
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync() : null;
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<Cloud.GlobalConfiguration> GetGlobalConfig()
        {
            // Sends no body (SendWebRequest turns null into an empty one) to
            // GlobalConfiguration.aspx.
            string rsponse = await ApiCall.SendWebRequest(ApiCall.GlobalConfigServer, "GlobalConfiguration.aspx", null);

            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<GlobalConfiguration>(rsponse);

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<ReportReason[]> GetReportReasons()
        {
            string response = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/ReportReasons", null);

            return Newtonsoft.Json.JsonConvert.DeserializeObject<ReportReason[]>(response, NewtonsoftEnumConverter.ConverterOptions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<LogbookEntries> GetLogbook(string userID, int page)
        {
            // The body is built by hand with both values quoted. userID "u1" and page 2 give {
            // "userId":"u1", "page":"2"}, so the page travels as a JSON string.
            string response = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/GetLogbook", "{ \"userId\":\"" + userID + "\", \"page\":\"" + page + "\"}");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<LogbookEntries>(response);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<bool> SubmitForRating(FlightRatingResults flightRatingResults)
        {
            // The ratings are serialized with the enum converter, but the reply is parsed without
            // it. A reply that parses to null counts as false.
            var response = await SendWebRequest(ApiCall.ApiServer, "API/RateLogbookEntry", Newtonsoft.Json.JsonConvert.SerializeObject(flightRatingResults, NewtonsoftEnumConverter.ConverterOptions));
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<ResultResponse>(response);

            if (ret != null)
            {
                return ret.result;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<RankingResult[]> GetRankings(RankingType type, global::RenleLix.DataTypes.TimeScope scope)
        {
            RankingResult[] info = null;

            // The work runs on the thread pool and blocks there on .Result. Only FlightScore sends
            // a request, so any other type returns null without contacting the server.
            await Task.Run(() =>
            {
                if (type == RankingType.FlightScore)
                {
                    // The constant 10 and includeBeta 0 are always sent, and scope goes as its
                    // integer value.
                    var postData = Newtonsoft.Json.JsonConvert.SerializeObject(new {
                        type = 10,
                        includeBeta = 0,
                        timeScope = (int)scope
                    }, Newtonsoft.Json.Formatting.None);

                    var response = ApiCall.SendWebRequest(ApiCall.ApiServer, "API/GetRankings", postData).Result;
                    info = Newtonsoft.Json.JsonConvert.DeserializeObject<RankingResult[]>(response, NewtonsoftEnumConverter.ConverterOptions);
                }
            });
            return info;
        }
		#endregion
		#region SAV

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<LiveStatusData> GetLiveStatus(string sessionID)
		{
			string response = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/GetLiveStatus", "{ \"sessionid\":\"" + sessionID + "\" }");
			return Newtonsoft.Json.JsonConvert.DeserializeObject<LiveStatusData>(response, NewtonsoftEnumConverter.ConverterOptions);
		}
        #endregion
        #region ATC

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<FlightPlanInfo[]> GetFlightPlans()
        {
            var r = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/GetFlightPlans", "{}");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<FlightPlanInfo[]>(r, NewtonsoftEnumConverter.ConverterOptions);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<WorldStatus> GetWorldStatus(bool atcFacilitiesOnly)
		{
			// Interpolating a bool gives "True" or "False", so the body is, for example, {
			// "atcFacilitiesOnly":"True" }, a quoted string rather than a JSON boolean.
			string response = await SendWebRequest(ApiCall.ApiServer, "API/GetServerStatus", "{ \"atcFacilitiesOnly\":\"" + $"{atcFacilitiesOnly}" + "\" }");
			return Newtonsoft.Json.JsonConvert.DeserializeObject<WorldStatus>(response);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<LiveResponse<AtcSessionGroupSummary>> GetATCSessionGroupSummary(Guid sessionId)
		{
			// The Guid is written in its default hyphenated form inside quotes.
			string response = await SendWebRequest(ApiCall.ApiServer, "API/GetATCSessionGroupSummary", "{ \"sessionId\":\"" + sessionId + "\" }");
			return Newtonsoft.Json.JsonConvert.DeserializeObject<LiveResponse<AtcSessionGroupSummary>>(response, NewtonsoftEnumConverter.ConverterOptions);
		}

        #endregion

        #region ANNOUNCEMENTS/NOTIFICATIONS/NOTAMS

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<Notam[]> GetNotams(Guid sessionId)
        {
            string response = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/GetNotams", "{ \"sessionId\":\"" + sessionId + "\" }");
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Notam[]>(response, NewtonsoftEnumConverter.ConverterOptions);
        }

        #endregion
        #region PURCHASE

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<PurchaseRegistrationResponseCode> SubmitPurchaseRegistration(Cloud.PurchaseInfo[] purchases)
        {
            PurchaseRegistrationResponseCode result = default(PurchaseRegistrationResponseCode);

            await Task.Run(() =>
            {
                // Only the first purchase is sent, wrapped in a one-element array. An empty array
                // throws inside the task, and the await rethrows it.
                var postData = Newtonsoft.Json.JsonConvert.SerializeObject(new PurchaseInfo[] { purchases[0] });

                var response = ApiCall.SendWebRequest(ApiCall.ApiServer, "API/SubmitPurchaseRegistration", postData).Result;
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<PurchaseRegistrationResponseCode>(response, NewtonsoftEnumConverter.ConverterOptions);
            });
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<ReceiptVerificationResponse> VerifyPurchaseReceipt(string productId, string purchaseToken)
        {
            ReceiptVerificationResponse result = null;

            await Task.Run(() =>
            {
                // The purchase token travels in the signature field.
                var postData = Newtonsoft.Json.JsonConvert.SerializeObject(new GoogleVerifyIABPurchaseReceiptParams { signature = purchaseToken, productId = productId });

                string rsponse = ApiCall.SendWebRequest(ApiCall.IAPServer, "VerifyIABReceiptGoogle.aspx", postData).Result;
                result = Newtonsoft.Json.JsonConvert.DeserializeObject<ReceiptVerificationResponse>(rsponse, NewtonsoftEnumConverter.ConverterOptions);
            });
            return result;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<CheckSubscriptionExLoginResponse> CheckSubscriptionExLogin(PurchaseInfo[] purchases)
		{
			// The reply's account code and subscriptions are copied into the shared
			// CurrentLoginResponse, and its other fields keep their values.
			var postData = Newtonsoft.Json.JsonConvert.SerializeObject(purchases);

			var jsonResponse = await ApiCall.SendWebRequest(ApiCall.PurchaseServer, "PurchaseAPI/CheckSubscriptionExLogin", postData);
			var response = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckSubscriptionExLoginResponse>(jsonResponse, NewtonsoftEnumConverter.ConverterOptions);

			CurrentLoginResponse.RecurlyAccountCode = response.RecurlyAccountCode;
			CurrentLoginResponse.Subscriptions = response.Subscriptions;

			return response;
		}
		#endregion
		#region USER

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<string> GetLoginIDByEmail(string loginID)
		{
			// Returns the reply text as is, without deserializing it.
			return await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/LoginIDByEmail", "{ \"loginid\":\"" + loginID + "\" }");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<CreateUserResponse> CreateUser(Cloud.UserInfo user)
		{
			// The user is serialized with the enum converter, and the reply is parsed without it.
			var response = await SendWebRequest(ApiCall.ApiServer, "API/CreateUser", JsonConvert.SerializeObject(user, NewtonsoftEnumConverter.ConverterOptions));
			var created = JsonConvert.DeserializeObject<CreateUserResponse>(response);

			return created;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async Task<CreateUserResponse> UpdateUser(Cloud.UserInfo currentUser, Cloud.UserInfo newUser)
        {
            var postData = Newtonsoft.Json.JsonConvert.SerializeObject(newUser, NewtonsoftEnumConverter.ConverterOptions);

            var response = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/UpdateUser", postData);
            // A null reply is treated like Success by the check below.
            var responseError = Newtonsoft.Json.JsonConvert.DeserializeObject<Cloud.CreateUserResponse>(response, NewtonsoftEnumConverter.ConverterOptions);

            // If our email has been successfully updated, but our password fails... we need to revert the email
            if ( ((responseError == null) || (responseError.Result == Cloud.CreateUserResult.Success)) &&
                 (currentUser.Email != newUser.Email) &&
                 (!String.IsNullOrEmpty(newUser.Password)) )
            {
                // Runs only when the first update was not reported as failed, the email changed
                // and a password was sent. The revert request identifies the account by the new
                // email and asks for the old one back. With the password left null, the password
                // is not reset.
                var revertUser = new Cloud.UserInfo();

                // "Copy" the existing login info
                revertUser.Email = newUser.Email;
                revertUser.Password = newUser.Password;

                // Set the new email to the existing one
                revertUser.NewEmail = currentUser.Email;

                // NOW push the change (by zero'ing out the password.. meaning "don't reset the password!")
                revertUser.Password = null;

                var revertData = Newtonsoft.Json.JsonConvert.SerializeObject(revertUser, NewtonsoftEnumConverter.ConverterOptions);
                 
                // Whatever the revert returns, the caller still gets the first reply.
                var revertResponse = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/UpdateUser", revertData);
                var revertResponseError = Newtonsoft.Json.JsonConvert.DeserializeObject<Cloud.CreateUserResponse>(revertResponse, NewtonsoftEnumConverter.ConverterOptions);
            }

            // Return the original result
            return responseError;
        }
		#endregion
		#region TELEMETRY

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<bool> SubmitIncidentReport(RuleViolationInstance violation)
		{
			var postData = Newtonsoft.Json.JsonConvert.SerializeObject(violation);

			string rsponse = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/IncidentReport", postData);
			// A reply that parses to null counts as false.
			var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<ResultResponse>(rsponse);

			if (ret != null)
			{
				return ret.result;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<bool> GetSurfaceAtmosphere(double latitude, double longitude, float altitude, Action<WeatherDataInfo> action)
		{
			// Round the coordinate before pushing:
			RoundCoordinate(ref latitude, ref longitude);
			// The rounded coordinates and the altitude are serialized under the property names
			// latitude, longitude and altitude.
			var postData = Newtonsoft.Json.JsonConvert.SerializeObject(new { latitude, longitude, altitude });

			string response = await ApiCall.SendWebRequest(ApiCall.WeatherServer, "Weather/GetSurfaceAtmosphere", postData);
			var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<WeatherDataInfo>(response);

			// The action is invoked only for a parsed reply, and the return value says whether it
			// ran.
			if (ret != null)
			{
				action(ret);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The winds aloft around the position: the points AddWindSamplePoints lays out along the way.
		/// </summary>
		public static async Task GetWorldwideWeather(double latitude, double longitude, float altitude, Action<WeatherDataInfo> action)
		{
			// Rounding happens before the sample points are laid out, so every point starts from
			// the two-decimal position.
			RoundCoordinate(ref latitude, ref longitude);
			var requests = new List<AtmosphereDataRequest>();
			AddWindSamplePoints(latitude, longitude, altitude, requests);

			string response = await ApiCall.SendWebRequest(ApiCall.WorldwideWeatherServer, "Weather/GetWorldwideWeather", JsonConvert.SerializeObject(requests));
			var ret = JsonConvert.DeserializeObject<WeatherDataInfo>(response);
			// The action is skipped when the reply or its DataPoints is null.
			if (ret?.DataPoints != null)
				action(ret);
		}

		/// <summary>
		/// The gzip-compressed METAR file of all airports, handed over as a seekable stream.
		/// </summary>
		public static async Task GetMetars(Action<Stream> action)
		{
			// The downloaded bytes are wrapped in a MemoryStream, which gives the action a
			// seekable stream. The stream is not disposed here.
			action(new MemoryStream(await GetMap(WeatherServer, "{}", "Weather/GetMetars")));
		}

		/// <summary>
		/// The gzip-compressed JSON of the oceanic tracks.
		/// </summary>
		public static async Task GetTracks(Action<Stream> action)
		{
			action(new MemoryStream(await GetMap(WeatherServer, "{}", "Weather/GetTracks")));
		}

		/// <summary>
		/// The airport's digital ATIS text in the session.
		/// </summary>
		public static async Task<string> GetATIS(string icao, string sessionID)
		{
			// Serialized as properties named icao and sessionID, and the reply text is returned
			// unparsed.
			return await SendWebRequest(WeatherServer, "Weather/GetATIS", JsonConvert.SerializeObject(new { icao, sessionID }));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<Cloud.TimeZoneInfo> GetTimeZone(double latitude, double longitude)
		{
			// The same fixed zone value always goes along with the coordinates. Unlike the weather
			// calls, the coordinates are not rounded.
			var postData = Newtonsoft.Json.JsonConvert.SerializeObject(new { zone = "ETC/UTC", latitude, longitude });
			string response = await ApiCall.SendWebRequest(ApiCall.WorldwideWeatherServer, "tz/City", postData);
			return Newtonsoft.Json.JsonConvert.DeserializeObject<Cloud.TimeZoneInfo>(response);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task SubmitWeatherReports(WeatherReport[] reports)
		{
			// Any exception, including a failed request, is only written to the debug output. The
			// returned task completes normally either way.
			await Task.Run(() =>
			{
				try
				{
					var postData = JsonConvert.SerializeObject(reports);
					SendWebRequest(WeatherServer, @"weather/SubmitWeather", postData).Wait();
				}
				catch (Exception ex)
				{
					Debug.WriteLine(ex.Message);
				}
			});
		}

		#endregion
		#region DEVICES
		#endregion
		#region PROFILE

		public static async Task<FlightPositionEntry[]> GetFlightPositions()
		{
			// Posts an empty JSON object and parses the reply with the enum converter.
			var r = await ApiCall.SendWebRequest(ApiCall.WeatherServer, "Weather/GetAtcReference", "{}");
			return Newtonsoft.Json.JsonConvert.DeserializeObject<FlightPositionEntry[]>(r, NewtonsoftEnumConverter.ConverterOptions);
		}

		public static async Task<FlightPositionReportLight[]> GetFlightPositions(FlightPositionReportLight[] lights)
		{
			var postData = Newtonsoft.Json.JsonConvert.SerializeObject(lights);

			// The reply is parsed without the enum converter, unlike the overload above.
			string r = await ApiCall.SendWebRequest(ApiCall.WeatherServer, "Weather/GetAtcReferenceLight", postData);

			return Newtonsoft.Json.JsonConvert.DeserializeObject<FlightPositionReportLight[]>(r);
		}

		public static async Task<FlightEntry[]> GetFlightPlan()
		{
			var r = await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/GetFlightPlan", "{}");
			return Newtonsoft.Json.JsonConvert.DeserializeObject<FlightEntry[]>(r, NewtonsoftEnumConverter.ConverterOptions);
		}

		#endregion
		#region REGISTRATION
		#endregion

		#region LAZARUS

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<Cloud.AccessToken> GetAccessToken(string userID)
		{
			// userID is placed inside quotes in a hand-built body.
			string response = await ApiCall.SendWebRequest(ApiCall.TokenServer, "Token/CachedAccessToken", "{ \"userid\":\"" + userID + "\" }");
			var info = Newtonsoft.Json.JsonConvert.DeserializeObject<Cloud.AccessToken>(response, NewtonsoftEnumConverter.ConverterOptions);

			return info;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static async Task<Cloud.GlobalAuthAccessTokenInfo> GetGlobalAuthAccessToken(string userID, string token)
		{
			// The token is inserted without quotes. It must therefore already be valid JSON text,
			// such as an object or a quoted string, while userID is quoted.
			string response = await ApiCall.SendWebRequest(TokenServer, "Token/GlobalAccessToken", "{ \"globalAccessToken\":" + token + ", \"userID\":\"" + userID + "\" }");
			var info = Newtonsoft.Json.JsonConvert.DeserializeObject<Cloud.GlobalAuthAccessTokenInfo>(response, NewtonsoftEnumConverter.ConverterOptions);

			return info;
		}

		#endregion
		#region PREFERENCES

        public static async Task UpdatePreferences(string userID, string key, string value)
        {
            // All three values are inserted inside quotes without escaping. The call is awaited,
            // so request failures reach the caller, and the reply text is discarded.
            await ApiCall.SendWebRequest(ApiCall.ApiServer, "API/Preferences", "{ \"userid\":\"" + userID + "\", \"key\":\"" + key + "\", \"value\":\"" + value + "\" }");
        }

		#endregion

	}

}
