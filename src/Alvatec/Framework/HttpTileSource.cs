/*
 * Fetches tile bytes with an HttpClient that SetUri configures, and revalidates copies held in the
 * SqliteTileCache. Load reads the cache first. A cached tile whose stored expiry is still in the
 * future is returned without any request. Otherwise Load builds a GET from the URI template, sends
 * it with the cached ETag, and writes the outcome (body, 304, 404 or 204) back to the cache with a
 * new expiry. SetUri must run before any Load that reaches the network. Every failure is caught
 * and returned as a TileSourceResponseCode value rather than thrown.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.IO;
using System.Diagnostics;

namespace Alvatec.Framework
{
	/// <summary>
	/// Loads tiles over HTTP and keeps them in a local tile cache.
	/// </summary>
	public class HttpTileSource : TileSource
	{
		HttpClient httpClient;
        string relativeUriTemplate;
        /// <summary>
        /// The template with its named placeholders rewritten as string.Format indices 0 to 4;
        /// SetUri builds it.
        /// </summary>
        string relativeUriFormatString;
        ServicePoint servicePoint;

        /// <summary>
        /// Runs once, before the type is first used; the ServicePointManager connection limit
        /// applies to the whole process.
        /// </summary>
        static HttpTileSource()
        {
            ServicePointManager.DefaultConnectionLimit = 8;
        }

        public HttpTileSource(SqliteTileCache tileCache) : base(tileCache)
        {
        }

        /// <summary>
        /// Calling this again disposes the previous client and replaces it with a newly configured
        /// one.
        /// </summary>
        public void SetUri(Uri baseUri, string relativeUriTemplate)
		{
            if (httpClient != null)
			    httpClient.Dispose();

			httpClient = new HttpClient();
            // ConnectionClose = false asks for keep-alive, so successive tile requests can reuse
            // connections.
            httpClient.DefaultRequestHeaders.ConnectionClose = false;
			httpClient.BaseAddress = baseUri;
            httpClient.DefaultRequestHeaders.Add("User-Agent", Platform.UserAgent);
            httpClient.Timeout = TimeSpan.FromSeconds(30.0);

            servicePoint = ServicePointManager.FindServicePoint(baseUri);

            try
            {
                // Connections are recycled after 120 000 ms. Any exception from setting this is
                // swallowed so that setup carries on.
                servicePoint.ConnectionLeaseTimeout = 120 * 1000;
            }
            catch { }

            this.relativeUriTemplate = relativeUriTemplate;
            // Example: "{tileset}/{level}/{x}/{y}.png" becomes "{0}/{2}/{3}/{4}.png", so tileset
            // "a" at level 5, x 3, y 7 requests "a/5/3/7.png".
            this.relativeUriFormatString = this.relativeUriTemplate.Replace("{tileset}", "{0}").Replace("{face}", "{1}").Replace("{level}", "{2}").Replace("{x}", "{3}").Replace("{y}", "{4}");
        }

		public override TileSourceResponseCode Load(string tileset, TileKey tileKey, MemoryStream tileData, out int tileDataByteCount, bool noCache = false)
		{
			try
			{
                string etag = null;
                DateTimeOffset lastModified = default(DateTimeOffset);

                // Tile bytes are read and written starting at the stream's current position, and
                // each branch rewinds to it before passing the stream to the cache.
                long dataStart = tileData.Position;
                tileDataByteCount = 0;

                bool tileCacheRead = false;

                if (!noCache)
                {
                    // On a hit, the cache fills tileData, the byte count and the ETag.
                    // lastModified then holds the expiry time stored by an earlier Write, not the
                    // server's Last-Modified.
                    tileCacheRead = tileCache.Read(tileset, tileKey.Face, tileKey.Level, tileKey.X, tileKey.Y, tileData, out tileDataByteCount, out etag, out lastModified);
                }
             
                // With noCache, lastModified stays at DateTimeOffset.MinValue, so the tile always
                // counts as stale and is requested.
                bool isStaleTile = DateTimeOffset.UtcNow > lastModified;

                if (!tileCacheRead || isStaleTile)
                {
                    // A malformed base URI ends the load with Exception before anything is sent.
                    if (!httpClient.BaseAddress.IsWellFormedOriginalString())
                    {
                        return TileSourceResponseCode.Exception;
                    }

                    var relativeUri = string.Format(relativeUriFormatString, tileset, tileKey.Face, tileKey.Level, tileKey.X, tileKey.Y);

                    var req = new HttpRequestMessage(HttpMethod.Get, relativeUri);

                    // Sending the cached ETag lets the server answer 304 instead of resending the
                    // body.
                    if (!string.IsNullOrEmpty(etag))
                    {
                        req.Headers.IfNoneMatch.Add(new EntityTagHeaderValue(etag));
                    }
                    
                    var sw = Stopwatch.StartNew();

                    // ResponseHeadersRead returns once the headers arrive, so the body streams
                    // into tileData. .Result blocks, and any failure, including the 30 s timeout,
                    // surfaces as an AggregateException.
                    using (var response = httpClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead).Result)
                    {
                        // With no ETag header an empty string is cached, and later loads of this
                        // tile then send no If-None-Match.
                        string newEtag = string.Empty;
                        if (response.Headers.ETag != null)
                        {
                            newEtag = response.Headers.ETag.Tag;
                        }

                        // The new expiry is 30 days by default, or now plus Cache-Control max-age;
                        // for example, max-age=3600 expires in one hour.
                        lastModified = DateTimeOffset.UtcNow + TimeSpan.FromDays(30.0);

                        if (response.Headers.CacheControl != null)
                        {
                            if (response.Headers.CacheControl.MaxAge.HasValue)
                            {
                                lastModified = DateTimeOffset.UtcNow + response.Headers.CacheControl.MaxAge.Value;
                            }
                        }

                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            tileData.Position = dataStart;
                            // Wait blocks until the whole body has been copied into tileData.
                            response.Content.CopyToAsync(tileData).Wait();

                            sw.Stop();

                            // The byte count is how far the copy advanced; the position is then
                            // rewound so the cache reads the tile from its start.
                            tileDataByteCount = (int)(tileData.Position - dataStart);
                            tileData.Position = dataStart;

                            tileCache.Write(tileset, tileKey.Face, tileKey.Level, tileKey.X, tileKey.Y, tileData, newEtag, lastModified);

                            return TileSourceResponseCode.Ok;
                        }
                        else if (response.StatusCode == HttpStatusCode.NotModified)
                        {
                            sw.Stop();

                            // On 304 the stream still holds the bytes read from the cache. They
                            // are written again with the new ETag and expiry, which renews the
                            // entry.
                            tileData.Position = dataStart;
                            tileCache.Write(tileset, tileKey.Face, tileKey.Level, tileKey.X, tileKey.Y, tileData, newEtag, lastModified);
                            return TileSourceResponseCode.Ok;
                        }
                        else if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            sw.Stop();

                            // 404 caches an empty entry, so the missing tile is not requested
                            // again until the new expiry; the call still reports Ok.
                            tileCache.Write(tileset, tileKey.Face, tileKey.Level, tileKey.X, tileKey.Y, null, 0, newEtag, lastModified);
                            return TileSourceResponseCode.Ok;
                        }
                        else if (response.StatusCode == HttpStatusCode.NoContent)
                        {
                            sw.Stop();

                            // 204 is handled exactly like 404: an empty entry is cached and the
                            // call reports Ok.
                            tileCache.Write(tileset, tileKey.Face, tileKey.Level, tileKey.X, tileKey.Y, null, 0, newEtag, lastModified);
                            return TileSourceResponseCode.Ok;
                        }
                        else
                        {
                            // Any other status is reported as Exception, and nothing is written to
                            // the cache.
                            return TileSourceResponseCode.Exception;
                        }
                    }
                }

                // Reached only for a cache hit whose stored expiry has not passed.
                return TileSourceResponseCode.Ok;
            }
            catch (AggregateException)
            {
                // Each handler assigns the out count because the exception may arrive before it
                // was first set.
                tileDataByteCount = 0;
                return TileSourceResponseCode.Exception;
			}
            catch (IOException)
            {
                // Only an IOException thrown directly maps to DiskException. An I/O error inside
                // the blocked-on HTTP task arrives wrapped in an AggregateException and maps to
                // Exception.
                tileDataByteCount = 0;
                return TileSourceResponseCode.DiskException;
            }
            catch (Exception)
            {
                tileDataByteCount = 0;
                return TileSourceResponseCode.Exception;
            }
        }
	}
}
