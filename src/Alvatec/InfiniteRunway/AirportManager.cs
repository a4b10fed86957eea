/*
 * Owns the list of airports and drives them through setup, per-frame updates and drawing. The
 * constructor creates the collections. Initialize creates the stopwatches that Update reads.
 * LoadContent fills the surface texture maps and builds a Runway for each runway definition of
 * each airport, so both must run before Update and the render calls. Update refreshes runway wind
 * data and glide-slope lights at most once per second. The render calls cache the current
 * rendering context, which the wind refresh later reads. The glide-path state is static and shared
 * by all instances, and additions to it and replacement of it happen under a lock.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Rectangle = System.Drawing.Rectangle;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportManager
    {
        #region Properties

        /// <summary>
        /// Created in Initialize and restarted whenever Update finds that one second has passed, so
        /// calling Update before Initialize throws.
        /// </summary>
        private Stopwatch windInfoUpdateTimer;
        private Stopwatch currentGlideSlopeUpdateTimer;

        #region ApproachUpdate
        private Stopwatch approachesUpdateTimer;
        #endregion

        private float airportVisiblityRange;

        /// <summary>
        /// Static, so every instance reads the same current glide path; Update checks only this one
        /// path.
        /// </summary>
        static GlidePathInfo _glidePathInfo;

        #region NearestAirportUpdate
        private float nearestAirportUpdateTime;
        private float nearestAirportUpdateInterval;
        #endregion

        #region AirportLookup
        private float airportLookupTime;
        private float airportLookupInterval;
        #endregion

        /// <summary>
        /// AddAirport takes a lock on this list while adding.
        /// </summary>
        private List<Airport> airports;

        private Dictionary<int, Texture2D> runwaySurfaceTextureByType;
        private Dictionary<int, Texture2D> runwayShouldersSurfaceTextureByType;
        private Dictionary<int, Texture2D> pavementSurfaceTextureByType;

        public Texture2D markingsTexture;

        public Texture2D lightTexture;

        private RenderingContext context;
        private int airportNamesFont;
        private int runwayNamesFont;
        /// <summary>
        /// Memory reading in KB from the previous debug frame, used to detect a change of more than
        /// 75 MB between frames.
        /// </summary>
        private long lastUsedKBytes;

        private Color airportTextColor;
        private StringBuilder builder;
        private TableInterpolator textDistanceInterpolator;
        #endregion
        public static GlidePathInfo CurrentGlidePath
        {
            get { return _glidePathInfo; }
            set
            {
                _glidePathInfo = value;
            }
        }
        private bool disposed;
        static bool resourcesInvalidated = false;
        /// <summary>
        /// Static and shared; AddGlidePath edits it in place and the GlidePaths setter replaces it,
        /// both while holding a lock.
        /// </summary>
        private static List<GlidePathInfo> glidePaths = new List<GlidePathInfo>();
        public List<Airport> Airports
        {
            get { return airports; }
            set { airports = value; }
        }

        #region Methods
        public void AddAirport(AirportDefinition definition)
        {
            lock (airports)
            {
                // The new airport has no runways yet; LoadContent builds them from the definition.
                airports.Add(new Airport(definition));
            }
        }

        public AirportManager()
        {
            airports = new List<Airport>();
            runwaySurfaceTextureByType = new Dictionary<int, Texture2D>();
            runwayShouldersSurfaceTextureByType = new Dictionary<int, Texture2D>();
            pavementSurfaceTextureByType = new Dictionary<int, Texture2D>();

            airportTextColor = Theme.ControlledAirportColor;
            builder = new StringBuilder(10);
            textDistanceInterpolator = new TableInterpolator();
        }

        internal void ReloadResources()
        {
        }

        public void Initialize()
        {
            windInfoUpdateTimer = new Stopwatch();
            windInfoUpdateTimer.Reset();
            windInfoUpdateTimer.Start();

            currentGlideSlopeUpdateTimer = new Stopwatch();
            currentGlideSlopeUpdateTimer.Reset();
            currentGlideSlopeUpdateTimer.Start();

            #region ApproachUpdate
            approachesUpdateTimer = new Stopwatch();
            approachesUpdateTimer.Reset();
            approachesUpdateTimer.Start();
            #endregion

            // 7 km, expressed in meters.
            airportVisiblityRange = 7.0f * 1000.0f;



            nearestAirportUpdateInterval = 1.0f;

            #region AirportLookup
            airportLookupTime = 0.0f;
            // 10.0 here against 1.0 for the nearest-airport interval, so the lookup runs ten times
            // less often when both count the same time units.
            airportLookupInterval = 10.0f;
            #endregion
        }

        protected void LoadContent()
        {
            #region Load any manager level resources here

            // -1 marks the fonts as not fetched; RenderUIHelpers fetches them on its first call,
            // when a context is available.
            airportNamesFont = -1;
            runwayNamesFont = -1;

            // Keys are the integer value of RunwayDefinition.Surface. Dictionary.Add throws
            // ArgumentException on a duplicate key, so a second LoadContent needs Destroy to clear
            // these maps first.
            runwaySurfaceTextureByType.Add(0, Alvatec.Framework.TextureManager.Textures["Asphalt (Wet)"].texture);
            runwaySurfaceTextureByType.Add(1, Alvatec.Framework.TextureManager.Textures["Asphalt (Dry)"].texture);
            runwaySurfaceTextureByType.Add(2, Alvatec.Framework.TextureManager.Textures["Concrete (Wet)"].texture);
            runwaySurfaceTextureByType.Add(3, Alvatec.Framework.TextureManager.Textures["Concrete (Dry)"].texture);
            runwaySurfaceTextureByType.Add(4, Alvatec.Framework.TextureManager.Textures["Grass"].texture);
            runwaySurfaceTextureByType.Add(5, Alvatec.Framework.TextureManager.Textures["Paint"].texture);

            runwayShouldersSurfaceTextureByType.Add(0, Alvatec.Framework.TextureManager.Textures["Asphalt"].texture);
            runwayShouldersSurfaceTextureByType.Add(1, Alvatec.Framework.TextureManager.Textures["Asphalt"].texture);
            runwayShouldersSurfaceTextureByType.Add(2, Alvatec.Framework.TextureManager.Textures["Concrete"].texture);
            runwayShouldersSurfaceTextureByType.Add(3, Alvatec.Framework.TextureManager.Textures["Concrete"].texture);
            runwayShouldersSurfaceTextureByType.Add(4, Alvatec.Framework.TextureManager.Textures["Dirt"].texture);
            runwayShouldersSurfaceTextureByType.Add(5, Alvatec.Framework.TextureManager.Textures["Paint"].texture);

            // Should later on be unloaded (not implemented as in C++ because we have or should have 1 runway per definition)
            foreach (Airport airport in airports)
            {
                AirportDefinition definition = airport.Definition;
                List<Runway> runways = new List<Runway>();
                foreach (RunwayDefinition runwayDefinition in definition.Runways)
                {
                    Texture2D runwayTexture;
                    // Surface codes with no entry in the map fall back to the plain Asphalt
                    // texture.
                    if (runwaySurfaceTextureByType.TryGetValue((int)runwayDefinition.Surface, out Texture2D tex))
                        runwayTexture = tex;
                    else
                        runwayTexture = Alvatec.Framework.TextureManager.Textures["Asphalt"].texture;

                    Texture2D shouldersTexture;
                    if (runwayShouldersSurfaceTextureByType.TryGetValue((int)runwayDefinition.Surface, out Texture2D texture))
                        shouldersTexture = texture;
                    else
                        shouldersTexture = Alvatec.Framework.TextureManager.Textures["Asphalt"].texture;

                    // The airport is given to the constructor and also assigned afterwards through
                    // the Airport property.
                    Runway runway = new Runway(runwayDefinition, airport);
                    runways.Add(runway);

                    runway.Airport = airport;
                }
                // Replaces any runway array the airport already had.
                airport.Runways = runways.ToArray();
            }

            #endregion
        }


        public void Destroy()
        {
            #region Unload Manager Level resources

            // Clearing the maps lets a later LoadContent add the same keys again.
            runwaySurfaceTextureByType.Clear();
            runwayShouldersSurfaceTextureByType.Clear();
            #endregion

            foreach (Airport airport in airports)
            {
                if (airport.Runways is not null)
                {
                    foreach (Runway runway in airport.Runways)
                    {
                        // Each runway releases its own resources; the airports stay in the list.
                        runway.Destroy();
                    }
                }
            }
        }

        public void Update(float dt)
        {
            UpdateNearestAirport(dt);
            #region WindUpdate
            // Timed by wall-clock stopwatch rather than by dt, so the refresh rate does not depend
            // on the frame rate.
            if (windInfoUpdateTimer.Elapsed.TotalSeconds >= 1.0)
            {
                foreach (Airport airport in airports)
                {
                    UpdateRunwayWindInfo(airport);
                }
                // Reset followed by Start restarts the count from zero.
                windInfoUpdateTimer.Reset();
                windInfoUpdateTimer.Start();
            }
            #endregion
            #region GlidepathUpdate
            if (currentGlideSlopeUpdateTimer.Elapsed.TotalSeconds >= 1.0 && _glidePathInfo != null)
            {
                // A one-element array, so the body runs once, for the current glide path only.
                foreach (GlidePathInfo runway in new[] { _glidePathInfo })
                {
                    #region Update glideslope indicator lights
                    if (runway.AirportIdentifier is not null && airports is not null)
                    {
                        // List.Find returns the first airport with this identifier. Every runway
                        // of that airport whose Identifier matches receives the mean glide slope.
                        Airport airport = airports.Find((Airport ap) => { return ap.Definition.Identifier == runway.AirportIdentifier; });
                        if (airport is not null && airport.Runways is not null)
                        {
                            foreach (Runway airportRunway in airport.Runways)
                            {
                                if (airportRunway.Identifier == runway.Identifier)
                                {
                                    airportRunway.UpdateGlideslopeInfo(runway.MeanGlideSlope);
                                }
                            }
                        }
                    }
                    #endregion
                }
                // Restarted only when a glide path was present; otherwise the elapsed time keeps
                // growing and the next path set is handled on the next Update.
                currentGlideSlopeUpdateTimer.Reset();
                currentGlideSlopeUpdateTimer.Start();
            }
            #endregion
        }

        public void RenderOpaque(float dt, bool inside)
        {
            // Cached in the field because UpdateRunwayWindInfo and RenderProjectedText read it
            // from there.
            context = RenderingContext.Instance;
            if (context is null)
                return;

            RenderSceneries(inside);

        }

        public void RenderAlpha(float dt)
        {
            context = RenderingContext.Instance;
            if (context is null)
                return;

            #region Update Name Display Info
            RenderSceneryLights(dt);
            #endregion
        }

        public void Render3DHelpers()
        {
        }

        public void RenderUIHelpers(RenderingContext context)
        {
            if (airportNamesFont == -1)
            {
                airportNamesFont = context.GetFont("Airports", TextAttributes.DefaultUITextSize);
                runwayNamesFont = context.GetFont("Runways", TextAttributes.DefaultUITextSize);
            }

            if (InfiniteRunwayCore.Instance.ShowDebug)
            {
                // Shifting right by 10 divides the byte count by 1024, giving KB.
                long usesKBytes = GC.GetTotalMemory(false) >> 10;

                Color textColor;
                Color bgColor;

                // Within 75 * 1024 KB (75 MB) of the previous reading in either direction gives
                // light text on dark. Example: previous 100000 KB, now 180000 KB; the difference
                // of 80000 exceeds 76800, so black text on light gray flags the jump.
                if (usesKBytes <= lastUsedKBytes + 75 * 1024 && lastUsedKBytes <= usesKBytes + 75 * 1024)
                {
                    textColor = new Color(250, 250, 250);
                    bgColor = new Color(33, 33, 33);
                }
                else
                {
                    textColor = Color.Black;
                    bgColor = new Color(215, 215, 215);
                }

                lastUsedKBytes = usesKBytes;

                // The cast truncates, so 59.9 fps shows as 59.
                int fps = (int)framesPerSecond;
                // The builder is emptied and reused each frame rather than replaced with a new
                // one.
                builder.Remove(0, builder.Length);
                builder.Append(fps);
                builder.Append(' ');
                builder.Append(usesKBytes);
                builder.Append("KB");

                TextAttributes textAttr = context.TextAttributes;
                textAttr.Font = airportNamesFont;
                textAttr.Emphasized = false;
                // Drawn twice: first in the background color at (4,2), then in the text color at
                // (3,1), giving a one-pixel shadow.
                textAttr.Position = new Vector2(4, 2);
                textAttr.Color = bgColor;
                context.DrawText(builder.ToString(), ref textAttr);
                textAttr.Position -= new Vector2(1, 1);
                textAttr.Color = textColor;
                context.DrawText(builder.ToString(), ref textAttr);
            }
        }

        /// <summary>
        /// Uses the context saved by the last render call. Nothing happens before the first render,
        /// nor for an airport whose runways are not built yet.
        /// </summary>
        private void UpdateRunwayWindInfo(Airport airport)
        {
            if (context is not null && airport.Runways is not null)
            {
                WeatherState wind = InfiniteRunwayCore.Instance.CurrentSituation.Weather;
                // The dirty flag is read and cleared here, and while it was set each runway of
                // this airport gets its crosswind texture marked invalid.
                bool invalidateCrosswindTextures = windSpeedDirty;

                if (invalidateCrosswindTextures)
                {
                    windSpeedDirty = false;
                }

                double speed = wind.WindVelocity;
                // Converts the wind direction with the airport's magnetic deviation; a wind from
                // 270 with a deviation of 10 gives 260.
                double direction = wind.WindDirection - airport.MagneticDeviation;

                foreach (Runway runway in airport.Runways)
                {
                    if (invalidateCrosswindTextures)
                        runway.MarkCrosswindTextureInvalid(true);

                    #region 3D
                    Vector3D vdiff = runway.Position3D - InfiniteRunwayCore.Instance.CurrentCamera.Position;
                    Vector3D vup = InfiniteRunwayCore.Instance.CurrentCamera.Transform.Up;
                    // vdiff is not normalized, so this is true when the runway lies more than 0.7
                    // units above the camera along the camera's up axis; otherwise the speed is
                    // set to zero.
                    if (vdiff.DotProduct(vup) > 0.7)
                        runway.ReferenceWindSpeed = speed;
                    else
                        runway.ReferenceWindSpeed = 0.0;

                    runway.ReferenceWindDirection = direction;
                    #endregion
                    #region 2D
                    // Overrides the 3D result: any runway whose Position is within 20 km of the
                    // camera always gets the current speed and direction.
                    double distance = (runway.Position - InfiniteRunwayCore.Instance.CurrentCamera.Position).Length();
                    if (distance < 20000.0)
                    {
                        runway.ReferenceWindSpeed = speed;
                        runway.ReferenceWindDirection = direction;
                    }
                    #endregion
                }
            }
        }

        private void DrawRunwayID(RenderingContext context, Airport airport, ref Vector3D airplanePos, Runway runway, bool highEnd, ref Alvatec.Framework.MatrixD view, ref Alvatec.Framework.MatrixD projection, ref Microsoft.Xna.Framework.Graphics.Viewport viewport)
        {
            Vector3D position3D = highEnd ? runway.HighEndPosition3D : runway.LowEndPosition3D;
            Vector3D vdiff = position3D - airplanePos;
            double airportDistance = vdiff.Length();

            // Designators farther than 30 km from the given position are not drawn.
            if (airportDistance > 30000.0)
                return;

            string name = highEnd ? runway.HighEndID : runway.LowEndID;
            Vector3D normal = vdiff.Normalized;

            // Above 10668 the multiplier shrinks in inverse proportion; at a camera altitude of
            // 21336 it is 0.5.
            double altitudeMultiplier = CameraAltitude > 10668.0 ? 10668 / CameraAltitude : 1.0;

            Color color = Settings.Current.NameDisplay.CurrentRunway;
            // Color times a float scales every channel, alpha included, so the current runway's
            // label is drawn brighter.
            if (name == airport.Definition.CurrentRunway)
                color *= 1.25f;

            RenderProjectedText(ref position3D, ref color, (float)airportDistance, name, altitudeMultiplier, ref normal, ref view, ref projection, ref viewport, name == airport.Definition.CurrentRunway, airport.Definition.Elevation);
        }

        private void RenderProjectedText(ref Alvatec.Framework.Vector3D airportPosition, ref Color color, float distance, string str, double altitudeMultiplier, ref Alvatec.Framework.Vector3D normal, ref Alvatec.Framework.MatrixD view, ref Alvatec.Framework.MatrixD projection, ref Microsoft.Xna.Framework.Graphics.Viewport viewport, bool currentRunway, double airportAltitude)
        {
            TextRenderer textRenderer = context.TextRenderer;

            #region Settings
            float glyphSide = (float)context.LogicalScreenScale * 2.4f;
            #endregion


            #region Scaling Calculation
            // This calculation gives us the text scale that correponds to the aircraft's altidude and not the distance to the runway number in space.
            // Thus, the scaling will work in the same way on the ground and in the air.
            var dist = Math.Abs(CameraAltitude - airportAltitude);

            double scale;
            // Clamps the height difference to the range 25 to 10000, so labels stop shrinking or
            // growing beyond those heights.
            if (dist > 10000.0) scale = 10000.0; //In meters
            else if (dist < 25.0) scale = 25.0; //In meeters
            else scale = dist;

            // Example: at a clamped height difference of 500, altitudeFactor is 40 divided by the
            // configured DefaultRunwayDistance, and the runway manager's display scale then
            // multiplies that.
            var altitudeFactor = (float)(0.08 * scale / Settings.Current.NameDisplay.DefaultRunwayDistance);
            var finalScale = altitudeFactor * InfiniteRunwayOlympus.RunwayManager.RunwayNumberDisplayScale;

            // Projects the world point to the screen: X and Y in viewport pixels, Z as depth.
            var position = viewport.Project(new Vector3((float)airportPosition.X, (float)airportPosition.Y, (float)airportPosition.Z), projection.ToMatrix(), view.ToMatrix(), Matrix.Identity);
            var testPos = new Vector2(position.X, position.Y);
            #endregion

            // Only points inside the viewport and within its depth range are drawn.
            if (position.X >= 0 && position.X < viewport.Width && position.Y >= 0 && position.Y < viewport.Height &&
                position.Z >= viewport.MinDepth && position.Z <= viewport.MaxDepth)
            {
                // Change the dot product here from 0.01 to something else.
                // It determines the maximum angle that the runway numbers will fade from view, relative to the player.
                if (Framework.Vector3D.Dot(normal, InfiniteRunwayCore.Instance.CurrentCamera.Transform.Forward) > 0.01)
                {
                    // The measured string size is scaled by 0.75 and padded before being scaled
                    // again by finalScale below.
                    RectD bounds = RectD.FromSize(context.MeasureString(runwayNamesFont, str)) * 0.75 + new Point4D(5, 5, 5, 5);

                    RectD rectD = new RectD();
                    // The rectangle is centered on the projected point.
                    rectD.left = position.X - (float)bounds.Width * finalScale / 2.0;
                    rectD.right = position.X + (float)bounds.Width * finalScale / 2.0;
                    rectD.bottom = position.Y - (float)bounds.Height * finalScale / 2.0;
                    rectD.top = position.Y + (float)bounds.Height * finalScale / 2.0;

                    // Adjust the visibility value here. Counterintuitively, the higher the value, the better.
                    if (InfiniteRunwayCore.Instance.CurrentSituation.Weather.Visibility > 25_000) return;

                    Vector3 vc = new Vector3((float)(testPos.X + rectD.left), (float)(testPos.Y - rectD.bottom), 0.0f);
                    Vector3 vu1 = new Vector3((float)(testPos.X + rectD.right), (float)(testPos.Y - rectD.bottom), 0.0f);
                    Vector3 vu2 = new Vector3((float)(testPos.X + rectD.left), (float)(testPos.Y - rectD.top), 0.0f);

                    // Alpha it's a percentage
                    double Alpha = 0;

                    if (currentRunway && distance < Settings.Current.NameDisplay.CurrentRunwayDistance)
                    {
                        Alpha = 1.0;
                        color.A = 255;
                    }
                    else
                    {
                        // Non-current runways fade with distance d against the fade distance F. At
                        // d = F, min(1.367, 1) / 1.3 gives 0.77 (alpha 196). At d = 2F it is 0.53
                        // / 1.3, which is 0.41 (alpha 104). The result never exceeds 1 / 1.3, so
                        // these labels are never fully opaque.
                        Alpha = Math.Min(Settings.Current.NameDisplay.FadeRunwayDistance / (distance * 0.6) - 0.3, 1) / 1.3;

                        // Far labels give a negative Alpha, which is clamped to zero before
                        // conversion to a byte.
                        color.A = (byte)(Math.Max(Alpha, 0.0) * 255.0);
                    }

                    // Labels are hidden when time runs faster than 2x, and when Alpha is at most
                    // 0.04, which happens from about d = 4.7F onward.
                    if (InfiniteRunwayCore.Instance.TimeMultiplier > 2.0 || Alpha <= 0.04)
                    {
                        return;
                    }

                    context.DrawString(str, vc.X, vc.Y, runwayNamesFont, color);
                }
            }
        }
        #endregion

        #region Properties
        public bool Visible
        {
            get { return visible; }
            // The value is applied later on the main thread, so the getter can still return the
            // old value right after this setter runs.
            set { InfiniteRunwayGame.Instance.RunOnMainThread(() => { visible = value; }); }
        }

        public static bool ComputeGlidePaths { get; set; }
        #endregion

        #region Methods
        internal static void SetCurrentGlidePath(GlidePathInfo glidePathInfo)
        {
            // Update reads this path on its next one-second refresh.
            CurrentGlidePath = glidePathInfo;
        }

        internal static void AddGlidePath(GlidePathInfo glidePathInfo)
        {
            // Entries with a null or empty Icao are ignored.
            if (string.IsNullOrEmpty(glidePathInfo.Icao))
                return;
            lock (glidePaths)
            {
                /*Find a matching existing Glidepath info in Glidepath Infos*/
                int index = glidePaths.FindIndex(item => item.Icao == glidePathInfo.Icao);
                /*Update existing Value*/
                if (index > -1)
                {
                    // Replaces the entry with the same Icao, so this path keeps at most one entry
                    // per Icao.
                    glidePaths[index] = glidePathInfo;
                }
                /*If no match is found just add it*/
                else
                {
                    glidePaths.Add(glidePathInfo);
                }
            }
        }

        public static List<GlidePathInfo> GlidePaths
        {
            set
            {
                // The copy is made before locking; a null value makes the List constructor throw
                // ArgumentNullException.
                List<GlidePathInfo> glidePathInfos = new List<GlidePathInfo>(value);
                lock (glidePaths)
                {
                    // Swaps in the new list object rather than editing the existing one.
                    glidePaths = glidePathInfos;
                }
            }
        }

        #endregion
    }
}
