/*
 * Represents one runway of an airport, built from a RunwayDefinition and the Airport it belongs
 * to. Geometry is derived from the definition on demand. End positions go through the default
 * ellipsoid, the outline comes from width and length, and approach points are found by stepping
 * back along an end's heading. Wind, glide slope and crosswind-texture state are set from outside
 * and read back as properties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Utils;

namespace Alvatec.InfiniteRunway
{
    public class Runway
    {
        private float lightsIntensity;
        private float targetLightsIntensity;
        private bool lowEndLightsOn;
        private bool highEndLightsOn;
        private bool approachLightsOn;
        private RunwayDefinition definition;
        private Airport airport;
        private bool lightsOn;
        private bool reilOn;
        private float reilOnTime;
        private float reilOffTime;
        private float reilTimer;
        private float lowEndApproachTimer;
        private float highEndApproachTimer;
        public float CurrentWind;
        public float HighEndWindAngle;
        public float LowEndWindAngle;
        private float distanceToCamera;
        private const float maxRunwayVisibilityDistance = 25000f;
        private float maxRunwayLightVisibilityDistance;
        private const float maxRunwayGlideSlopeVisibilityDistance = 2500f;
        private CoordinateRegion bounds;
        private static Model glidePathModel;
        private bool highEndHasPapi;
        private bool lowEndHasPapi;
        private GlidePathInfo lowEndGlidePath;
        private GlidePathInfo highEndGlidePath;
        private bool isVisible;

        /// <summary>
        /// How far before the runway a reset on final approach places the aircraft.
        /// </summary>
        public static readonly double ApproachDistanceNM = 3;
        /// <summary>
        /// Computed once when the type is initialized. It relies on ApproachDistanceNM being set
        /// first, which holds because static field initializers run in textual order; moving this
        /// line above that field would convert zero. The miles pass through a float on the way.
        /// </summary>
        public static readonly double ApproachDistanceMeters = Core.FlightSimUtils.ConvertNauticalMilesToMeters((float)ApproachDistanceNM);
        public static readonly double UIApproachDistanceMeters;
        public static readonly string VALID_RUNWAY_ID_CHARS;

        /// <summary>
        /// The point on the extended centre line the given distance before the runway end.
        /// </summary>
        public static Coordinate ProjectFinalApproach(RunwayEndDefinition runwayEnd, double distanceMeters)
        {
            // Adding 180 to the end's heading points the step away from the runway, out along the
            // approach. For example, an end with heading 90 gives a bearing of 270, so the point
            // lies west of the threshold, where aircraft landing eastward come from. The heading
            // is taken as degrees and converted to radians for Destination.
            Geodesy.Destination(runwayEnd.Location.LatitudeRad, runwayEnd.Location.LongitudeRad, distanceMeters, MathHelperD.ToRadians(runwayEnd.Heading + 180), out double latitude, out double longitude);
            // Destination returns radians, so the coordinate is built with FromRad rather than
            // from degrees.
            return Coordinate.FromRad(latitude, longitude);
        }

        public float LengthBetweenThresholds { get; private set; }
        public float CenterLineWidth { get; private set; }

        public bool HasEdgeMarkings { get; private set; }
        public bool HasThresholdMarkings { get; private set; }
        public bool HasTouchdownZoneMarkings { get; private set; }

        public RunwayDefinition Definition { get { return definition; } set { definition = value; } }
        public Airport Airport { get { return airport; } set { airport = value; } }

        /// <summary>
        /// The runway's centre in world space, set through the airport.
        /// </summary>
        public Vector3D PositionD { get; set; }
        /// <summary>
        /// Position3D and Position are aliases of PositionD, so all three always read the same
        /// value.
        /// </summary>
        public Vector3D Position3D => PositionD;
        public Vector3D Position => PositionD;
        /// <summary>
        /// Recomputed from the definition on every read, including the end's altitude, so changing
        /// the definition changes the result at once.
        /// </summary>
        public Vector3D LowEndPosition3D => ToWorld(definition.LowEnd.Location);
        public Vector3D HighEndPosition3D => ToWorld(definition.HighEnd.Location);

        private static Vector3D ToWorld(Coordinate location)
        {
            // Only the position is needed; the surface normal the call also yields is discarded.
            Geodesy.LatLonToWorld(Ellipsoid.Default, location.LatitudeRad, location.LongitudeRad, location.Altitude, out Vector3D world, out _);
            return world;
        }

        /// <summary>
        /// The runway's outline in its tangent frame (x across, y along), in metres.
        /// </summary>
        public Vector2D[][] Points2D
        {
            get
            {
                // Half width and half length centre the outline on the runway. For example, a
                // runway 45 m wide and 3000 m long gives corners at x ±22.5 and y ±1500.
                double x = definition.Width / 2, y = definition.Length / 2;
                // Five points: the first corner is repeated to close the ring. The result is a
                // single ring inside the outer array.
                return new[] { new[] { new Vector2D(-x, -y), new Vector2D(x, -y), new Vector2D(x, y), new Vector2D(-x, y), new Vector2D(-x, -y) } };
            }
        }

        /// <summary>
        /// Identifier, like Name, comes from the definition's ToString, so both change with the
        /// definition.
        /// </summary>
        public string Identifier => Name;
        public string LowEndID => definition.LowEnd.Identifier;
        public string HighEndID => definition.HighEnd.Identifier;

        /// <summary>
        /// The wind at the runway in knots and degrees, for its crosswind display.
        /// </summary>
        public double ReferenceWindSpeed { get; set; }
        public double ReferenceWindDirection { get; set; }
        public bool CrosswindTextureInvalid { get; private set; }
        public float GlideSlope { get; private set; }

        public void MarkCrosswindTextureInvalid(bool invalid)
        {
            CrosswindTextureInvalid = invalid;
        }

        public void UpdateGlideslopeInfo(float glideSlope)
        {
            GlideSlope = glideSlope;
        }

        public void Destroy()
        {
        }

        public bool LightsOn { set { } }
        public bool ReilOn { set { } }

        public float Length { get; private set; }
        public float LengthWithOverruns { get; private set; }

        public float Width { get; private set; }
        public float WidthWithShoulders { get; private set; }

        public float RotationInRadians { get; private set; }

        public float MaxRunwayLightVisibilityDistance { set { } }

        public CoordinateRegion Bounds { set { } }

        /// <summary>
        /// Only the definition and the airport are stored here; nothing else is derived at
        /// construction.
        /// </summary>
        public Runway(RunwayDefinition definition, Airport airport)
        {
            this.definition = definition;
            this.airport = airport;
        }

        /// <summary>
        /// An add-on runway laid over one of an airport's runways; the manager lists it as the
        /// player's.
        /// </summary>
        public Runway(InfiniteRunwayOlympus.RunwayManager manager, Runway runway, LocalAPI.Runway addonRunway, bool userRunway)
            : this(runway.definition, runway.airport)
        {
            // The add-on's airport and designator are recorded in the manager's UserRunways on
            // each construction.
            manager.UserRunways.Add(new InfiniteRunwayOlympus.UserRunway { Airport = addonRunway.Airport, Designator = addonRunway.Runway });
        }

        public string Name => definition.ToString();

        private void GetRunwayBounds()
        {
        }

        public GlidePathInfo LowEndGlidePath { set { } }
        public GlidePathInfo HighEndGlidePath { set { } }

        protected void ComputeGlidePaths()
        {
        }

        internal void UpdateApproaches(float dt)
        {
        }

        internal virtual void Update(float dt)
        {
        }

        public void RenderApproachPath(ref MatrixD viewProjection, ref BoundingFrustumD frustum, CommonEffect effect)
        {
        } 

        private void RenderPath(ref MatrixD viewProjection, ref BoundingFrustumD frustum, ref Vector3 landingPositionF, Vector3 glidePathDirF, CommonEffect effect)
        {
        }

        public bool IsVisible { set { } }

        internal void Render()
        {
        }
    }
}
