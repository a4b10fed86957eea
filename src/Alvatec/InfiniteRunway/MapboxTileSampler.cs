/*
 * Supplies map imagery tiles from the Mapbox raster tile service and keeps each downloaded PNG in
 * local storage, so a tile is fetched only once. Load looks for a cached PNG or a not-found
 * marker, downloads when neither exists, then decodes the PNG into 32-bit pixels in the tile
 * buffer. LatLonToFaceUV maps positions through the Web Mercator projection onto a single face.
 * ResolveSamples blends four neighbouring pixels bilinearly into one opaque colour.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Hardware;
using Alvatec.Framework;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace Alvatec.InfiniteRunway
{
    public class MapboxTileSampler : TileSampler<uint, uint>
    {
        private string mapboxLocalPath;
        private string mapboxAccessToken;
        private string mapboxMapId;
        private string mapboxUriFormat;
        private HttpClient httpClient;

        public MapboxTileSampler(int tileSize, int tileCacheCapacity, string accessToken, string mapId) : base(tileSize, tileCacheCapacity, 256 * 256, tileCacheCapacity)
        {
            this.mapboxAccessToken = accessToken;
            this.mapboxMapId = mapId;
            MaximumLevel = 19;

            // This is a process-wide static setting, so it affects every connection the process
            // opens afterwards, not just this sampler's.
            ServicePointManager.DefaultConnectionLimit = 10;
            httpClient = new HttpClient();

            // Tile level, X and Y fill {0}, {1} and {2} at request time; the map id and access
            // token are fixed here once.
            mapboxUriFormat = string.Format("https://a.tiles.mapbox.com/v4/{0}", mapboxMapId) + "/{0}/{1}/{2}.png?access_token=" + mapboxAccessToken;

            // The local cache root is the application-data folder plus the app domain's name
            // without its extension.
            mapboxLocalPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), Path.GetFileNameWithoutExtension(System.AppDomain.CurrentDomain.FriendlyName));
        }

        // Loads uint array of tileSize * tileSize argb pixels (8888).
        protected override bool Load(TileKey tileKey, uint[] tileData, ref object tileMetadata)
        {
            // Download from mapbox if doesn't exist in local data

            var imagePath = Path.Combine(mapboxLocalPath, "Imagery", mapboxMapId, tileKey.Level.ToString(), tileKey.X.ToString(), tileKey.Y.ToString() + ".png");
            // This is the same path without .png. An empty file here marks a tile the service
            // answered 404 for, so that tile is never requested again. Other failures leave no
            // marker and are retried on a later Load.
            var tilePath = Path.ChangeExtension(imagePath, null);

            if (File.Exists(tilePath))
            {
                return false;
            }

            if (!File.Exists(imagePath))
            {
                var uri = new Uri(string.Format(mapboxUriFormat, tileKey.Level, tileKey.X, tileKey.Y));
                try
                {
                    // Blocks the calling thread until the response headers arrive.
                    // CopyToAsync(...).Wait() below then blocks until the body has been written to
                    // disk.
                    using (var response = httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).Result)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(imagePath));
                            using (var stream = new FileStream(imagePath, FileMode.Create, FileAccess.Write))
                            {
                                response.Content.CopyToAsync(stream).Wait();
                            }
                        }
                        else if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(tilePath));
                            File.Create(tilePath);
                            return false;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                catch (Exception e)
                {
                    return false;
                }
            }

            // Reached after a fresh download or when the PNG was already cached. If the download
            // wrote nothing, Load falls through to false.
            if (File.Exists(imagePath))
            {
                try
                {
                    Android.Graphics.Bitmap bitmap = null;
                    try
                    {
                        using (var fileStream = FileSystem.OpenFile(imagePath))
                        {
                            var opts = new BitmapFactory.Options
                            {
                                InScaled = false,
                                InDither = false,
                                InJustDecodeBounds = false,
                                InPurgeable = true,
                                InInputShareable = true
                            };
                            // InScaled = false keeps the bitmap at the file's own pixel size.
                            bitmap = BitmapFactory.DecodeStream(fileStream, null, opts);

                            int width = bitmap.Width;
                            int height = bitmap.Height;

                            int[] pixels = new int[width * height];

                            bitmap.GetPixels(pixels, 0, width, 0, 0, width, height);

                            // GetPixels returns ARGB ints. BlockCopy moves their raw bytes into
                            // the uint buffer, which must hold width*height entries.
                            Buffer.BlockCopy(pixels, 0, tileData, 0, pixels.Length * 4);
                        }
                    }
                    finally
                    {
                        bitmap?.Dispose();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    // A PNG that cannot be decoded is deleted, so the next Load downloads it
                    // again.
                    File.Delete(imagePath);
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// latlon holds latitude then longitude per sample, in radians. u = (lon + π) / 2π, so lon
        /// 0 gives 0.5. v is the Mercator y scaled to 0..1: 0.5 at the equator and decreasing
        /// toward the north. Near the poles the log term grows without bound, and the clamp pins v
        /// to 0 or 1. Every sample gets face 0.
        /// </summary>
        protected override void LatLonToFaceUV(double[] latlon, int[] face, double[] uv, int sampleCount)
        {
            // Using webmercator here instead of imagery face.
            for (int i = 0; i < sampleCount; i++)
            {
                var sinLat = Math.Sin(latlon[i * 2 + 0]); 
                var u = (latlon[i * 2 + 1] + Math.PI) / (Math.PI * 2);
                var v = 0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI);
                uv[i * 2 + 0] = u;
                uv[i * 2 + 1] = v < 0 ? 0 : v > 1 ? 1 : v;
                face[i] = 0;
            }
        }

        /// <summary>
        /// Bilinear weights sum to 1; for example, dx 0.25 and dy 0.5 give 0.375, 0.125, 0.375 and
        /// 0.125 for s1..s4. Only the low three bytes are blended, each truncated to a byte, and
        /// the top byte is always set to 255.
        /// </summary>
        protected override void ResolveSamples(uint[] multisamples, double[] dxdy, uint[] samples, int sampleCount)
        {
            for (int i = 0; i < sampleCount; i++)
            {
                var s1 = multisamples[i * 4 + 0];
                var s2 = multisamples[i * 4 + 1];
                var s3 = multisamples[i * 4 + 2];
                var s4 = multisamples[i * 4 + 3];
                var dx = dxdy[i * 2 + 0];
                var dy = dxdy[i * 2 + 1];
                var oneMinusDX = (1 - dx);
                var oneMinusDY = (1 - dy);
                var d11 = oneMinusDX * oneMinusDY;
                var d12 = dx         * oneMinusDY;
                var d21 = oneMinusDX * dy;
                var d22 = dx         * dy;
                
                byte r = (byte)(((byte)(s1 >>  0))  * d11 + ((byte)(s2 >>  0))  * d12 + ((byte)(s3 >>  0))  * d21 + ((byte)(s4 >>  0)) * d22);
                byte g = (byte)(((byte)(s1 >>  8))  * d11 + ((byte)(s2 >>  8))  * d12 + ((byte)(s3 >>  8))  * d21 + ((byte)(s4 >>  8)) * d22);
                byte b = (byte)(((byte)(s1 >> 16))  * d11 + ((byte)(s2 >> 16))  * d12 + ((byte)(s3 >> 16))  * d21 + ((byte)(s4 >> 16)) * d22);

                uint rgbInt = (0xffffff00 & 0);
                rgbInt      = (0xffff00ff & rgbInt)       | (uint)r;
                rgbInt      = (0xff00ffff & rgbInt)       | ((uint)g << 8);
                rgbInt      = (0x00ffffff & rgbInt)       | ((uint)b << 16);
                // Not right order but is right colour for whatever
                rgbInt      = (0x00ffffff & rgbInt)       | ((uint)255 << 24);

                samples[i] = rgbInt;
            }
        }
    }
}
