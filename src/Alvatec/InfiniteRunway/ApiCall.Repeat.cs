/*
 * Holds process-wide settings for web calls: base addresses for several services, a thread-safe
 * table of call statistics, a private table of HttpClient instances keyed by string, and a query
 * template for time zone lookups.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
public class ApiCall
{
/// <summary>
/// These addresses are public, writable statics, so any code can reassign them and every later
/// reader sees the new value.
/// </summary>
public static string GlobalConfigServer = "http://globalconfig.skyservice.example/4/";
public static string WeatherServer = "http://widgetweb.skyservice.example/widgetapi/v0/";

public static string AuthenticationServer = "http://authentication.skyservice.example/4/";
public static string LiveServer = "http://live.skyservice.example/4/";
public static string SessionConfigurationServer = "http://sessions.skyservice.example/4/";

/// <summary>
/// ConcurrentDictionary lets several threads add or update entries without an outside lock.
/// </summary>
public static ConcurrentDictionary<string, APICallStats> APIStatistics = new ConcurrentDictionary<string, APICallStats>();
private static Dictionary<string, HttpClient> httpClients;
/// <summary>
/// Filled by string.Format in the order latitude, longitude, time; 47.5 and 8.5 give
/// "timezone?latitude=47.5&amp;longitude=8.5&amp;time=…".
/// </summary>
const string TimeZoneInfoRequestString = "timezone?latitude={0}&longitude={1}&time={2}";

[MethodImpl(MethodImplOptions.NoInlining)]
static void AddWindSamplePoints(double latitude, double longitude, float altitude, List<AtmosphereDataRequest> requests)
{
}

/// <summary>
/// Both coordinates are passed by reference, so any change made here reaches the caller's
/// variables.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
private static void RoundCoordinate(ref double latitude, ref double longitude)
{
}

[MethodImpl(MethodImplOptions.NoInlining)]
public ApiCall()
{
}

/// <summary>
/// Runs once, before the first use of the type, after the static field initializers above.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
static ApiCall()
{
}

}
}
