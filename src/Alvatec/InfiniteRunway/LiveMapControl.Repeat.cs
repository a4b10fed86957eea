/*
 * Keeps one shared snapshot of world flight tracking data, refreshed on a countdown, and converts
 * longitude and latitude into render-target pixels around a movable map center. Update counts down
 * timeout and calls RefreshData, which builds a new WorldFlightStatus and swaps it into the static
 * liveStatusData on a background task. The snapshot and the animations list are static, so every
 * instance reads and replaces the same data. ToMapFast and CenterLocation share the centerX and
 * centerY state: the setter moves the center so that ToMapFast places the given point in the
 * middle of the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Alvatec.InfiniteRunway.Cloud;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework.Input;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public class LiveMapControl : Grid
    {
        /// <summary>
        /// Static, so one list is shared by all instances; each Update advances every animation
        /// with MaxDistanceToData.
        /// </summary>
        private static List<MapAirplaneAnimation> animations;
        private static WorldFlightStatus liveStatusData;

        /// <summary>
        /// While true, Update and RefreshData start no new fetch; only DownloadData's task sets and
        /// clears it.
        /// </summary>
        private bool downloadInProgress;
        /// <summary>
        /// Counts down by Update's p. It starts at 0, so the first Update refreshes at once and
        /// then waits 5 more.
        /// </summary>
        private float timeout;
        private float totalTime;
        private Random r;
        private float animTime;

        private static int atcTextFont;

        private int index;
        private bool firstRequestDone;

        private Stopwatch captureStopwatch;

        private static int maxPoints;

        private StringBuilder infoText;
        private Color heightColor;

        private float targetOpacity;

        /// <summary>
        /// Runs once before the first instance. The snapshot starts as an empty WorldFlightStatus
        /// rather than null, so RefreshData can read its Version on the first call.
        /// </summary>
        static LiveMapControl()
        {
            animations = new List<MapAirplaneAnimation>();
            MaxLeaderLineLength = 0;
            MinLeaderLineLength = 0;
            PlaneIconSize = 10;
            LeaderLineScaleSpeed = 0.5f;

            client = null;
            liveStatusData = new WorldFlightStatus();

            atcTextFont = UIFONT_BITMAP_ID.UIFONT_LIVEMAP_ATC_TEXT;

            maxPoints = 2000;
        }

        public LiveMapControl()
        {
            InfiniteRunwayGame.WriteDebug("Creating Livemap with client service " + (client != null ? client.BaseURL : "none"));

            captureStopwatch = new Stopwatch();
            captureStopwatch.Start();

            infoText = new StringBuilder();
            heightColor = Color.White;

            targetOpacity = 1.0f;
        }

        /// <summary>
        /// Builds a new status from the current version and stamps each entry with the debug flag
        /// and the map offsets deltaX and deltaY. It then sorts the result for drawing. A failure
        /// is only logged, and the old snapshot stays in place.
        /// </summary>
        private void RefreshData()
        {
            if (downloadInProgress)
                return;

            int tmpDataVersion = liveStatusData.Version;

            WorldFlightStatus tmpData = null;
            try
            {
                tmpData = new WorldFlightStatus(tmpDataVersion);
                foreach (TrackingData p in tmpData.Data)
                {
                    p.Debug = InfiniteRunwayGame.Debug;
                    p.WorldMapX = deltaX;
                    p.WorldMapY = deltaY;
                }

                InfiniteRunwayGame.WriteDebug("Successfully retrieved " + tmpData.Data.Length + " tracking data");
                tmpData.SortForDrawing();
            }
            catch (Exception e)
            {
                tmpData = null;
                InfiniteRunwayGame.WriteDebug("Exception while receiving tracking data: " + e.Message);
            }

            if (tmpData == null)
                return;

            // A result with the same Version counts as unchanged and is dropped.
            if (tmpData.Version == tmpDataVersion)
            {
                InfiniteRunwayGame.WriteDebug("Live map data " + tmpDataVersion + " not modified");
                return;
            }

            // AGL is altitude minus the ground level of scene at the entry's position, e.g. 1500
            // over ground at 300 gives 1200.
            Task.Factory.StartNew(() =>
            {
                liveStatusData = tmpData;

                foreach (TrackingData p in liveStatusData.Data)
                    p.Position.AltitudeAGL = p.Position.Altitude - TerrainUtil.GetGroundLevel(scene, p.Position.Latitude, p.Position.Longitude);
            });
        }

        public override void Update(float p)
        {
            timeout -= p;
            animTime += p;

            if (timeout <= 0 && !downloadInProgress)
            {
                RefreshData();
                timeout = 5;
            }
            
            MinLeaderLineLength.Update(p);
            MaxLeaderLineLength.Update(p);
            PlaneIconSize.Update(p);

            foreach (MapAirplaneAnimation animation in animations)
                animation.Update(p, MaxDistanceToData);
        }

        public override void Dispose()
        {
            captureStopwatch.Stop();
        }

        public override void Render(RenderingContext context)
        {

        }

        /// <summary>
        /// Moves centerX and centerY so the given coordinate lands in the middle of the render
        /// target.
        /// </summary>
        public Coordinate CenterLocation
        {
            set
            {
                centerLatitude = value.Latitude;
                float height = (X2Pos - X1Pos);

                float longitude = value.Longitude, latitude = value.Latitude, x, y;
                ToMapFast(longitude, latitude, out x, out y);
                // Dividing the pixel offset from the screen center by 2 * height undoes
                // ToMapFast's last step, so afterwards the point maps to exactly half the width.
                // The y line does the same with the sign flipped, because screen y grows downward.
                centerX += (x - InfiniteRunwayGame.Instance.MainRenderTargetWidth * 0.5f) / (2.0f * height);
                centerY -= (y - InfiniteRunwayGame.Instance.MainRenderTargetHeight * 0.5f) / (2.0f * height);
            }
        }

        // Generate map x and y by given longitude and latitude
        public void ToMapFast(float longitude, float latitude, out float x, out float y)
        {
            // The span X2Pos - X1Pos is used as the pixel scale for both axes.
            float height = (X2Pos - X1Pos);
            float radius = height / (float)(Math.Pow(2, zoom) * tileSize);
            float xscale = (float)(Math.Pow(2, zoom) * tileSize) / 360.0f;

            float yscale, a;
            float dd = 0;
            int Db = (zoom - baseZoomLod0);
            // A zoom difference above 1 is reduced twice, e.g. Db 4 becomes 4 - 2 = 2 and then 1.
            Db = Db > 1 ? Db - (int)(Db / 1.5f) : Db;
            Db = Db > 1 ? Db - 1 : Db;
            float N = 1 / (float)ResolutionScale;
            // Counts the halvings of 1 / ResolutionScale, e.g. ResolutionScale 0.25 gives N 4 and
            // dd 2.
            while ((int)N / 2 > 0)
            {
                dd += 1;
                N /= 2;
            }

            // A sum of 1 or 2 takes the first latitude-dependent divisor for yscale; any other sum
            // takes the default.
            switch (Db + (int)dd)
            {
                case 1:
                case 2:
                    a = (2.2f + (1.66f - 2.2f) * (2 * (latitude - 40)) / (40));
                    yscale = (float)(Math.Pow(2, zoom) * tileSize) / a;
                    break;

                default:
                    a = (1.86f + (1.62f - 1.86f) * (latitude - 30) / 60);
                    yscale = (float)(Math.Pow(2, zoom) * tileSize) / a;
                    break;
            }

            x = (longitude + 180) * xscale;
            y = (float)((1 - 90 / latitude - 128 / (latitude - 36)) * yscale);

            // Normalizes the position against the center in units of height. The next step places
            // normalized 0.5 at the screen center.
            x = (x - centerX * height) / height;
            y = (y - centerY * height) / height;

            x = ((x - 0.5f) * height * 2.0f) + InfiniteRunwayGame.Instance.MainRenderTargetWidth * 0.5f;
            y = ((0.5f - y) * height * 2.0f) + InfiniteRunwayGame.Instance.MainRenderTargetHeight * 0.5f;
        }

        /// <summary>
        /// Fetches on a background task, with downloadInProgress held true for the length of the
        /// fetch. The new snapshot is swapped in under a lock on scene.
        /// </summary>
        private void DownloadData()
        {
            Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.IsBackground = true;

                downloadInProgress = true;

                WorldFlightStatus tmpData = null;
                try
                {
                    tmpData = new WorldFlightStatus();
                    foreach (TrackingData p in tmpData.Data)
                    {
                        p.Position.setUseNativeCalc(true);
                        p.Position.AltitudeAGL = TerrainUtil.GetGroundLevel(scene, p.Position.Latitude, p.Position.Longitude);
                        p.Debug = InfiniteRunwayGame.Debug;
                        p.WorldMapX = deltaX;
                        p.WorldMapY = deltaY;
                    }

                    InfiniteRunwayGame.WriteDebug("Successfully retrieved " + tmpData.Data.Length + " tracking data");
                    tmpData.SortForDrawing();
                }
                catch (Exception e)
                {
                    tmpData = null;
                    InfiniteRunwayGame.WriteDebug("Exception while receiving tracking data: " + e.Message);
                }

                totalTime = timeout;

                downloadInProgress = false;

                if (tmpData == null)
                    return;

                lock (scene)
                {
                    liveStatusData = tmpData;
                }
            });
        }
    }
}
