/*
 * Holds the approach state of one runway for the user's aircraft and draws its guidance.
 * ComputeAngles measures the aircraft against the runway's tangent frame to update the horizontal
 * and vertical angles, the distance and inRange. When the aircraft is in range, or the call is
 * forced, it builds a transform at the landing position and draws a gold cylinder there. Render
 * draws the runway outlines and a magenta rectangle along the tangent frame out to the current
 * distance. The three frames are set through write-only properties; while tangentFrame is
 * identity, ComputeAngles returns at once.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace Alvatec.InfiniteRunway
{
	using MathHelper = Alvatec.InfiniteRunway.ATC.MathHelper;

	public class GlidePathInfo
	{
		private Runway runway;
		private RunwayEnd runwayEnd;
		private float distanceToGlidePath;
		private float airplaneTrackToRunwayHeadingDiff;
		private bool inRange;
		private float distance;
		private float glideSlopeAngle;
		private float bearing;		
		private string identifier;
		private float height;
		private bool hasGlideSlope;
		private bool hasLocalizer;
		private Frequency freq;
		private float distanceToLandingPath;
		private float distanceToLoalizer;
		private float horizontalAngle;
		private float verticalAngle;
		private String runwayName;
		private float magHeading;

		private Coordinate landingLocation;
		private double landingAltitude;

		private static readonly ColorM4b runwayColor = ColorM4b.Yellow;
		private MatrixD tangentFrame;
		private MatrixD tangentFrameLandingPosition;
		/// <summary>
		/// Supplied separately from its forward frame; ComputeAngles multiplies the offset
		/// transform by it to move the offset into landing-position space.
		/// </summary>
		private MatrixD invertTangentFrameLandingPosition;

		public Runway Runway
		{ get { return runway; } set { runway = value; } }

		public RunwayEnd RunwayEnd
		{ set { runwayEnd = value; } }

		public float DistanceToGlidePath
		{ get { return distanceToGlidePath; } set { distanceToGlidePath = value; } }

		public float AirplaneTrackToRunwayHeadingDiff
		{ set { airplaneTrackToRunwayHeadingDiff = value; } }

		public bool InRange
		{ get { return inRange; } set { inRange = value; } }

		public float Distance
		{ get { return distance; } set { distance = value; } }

		internal Coordinate LandingLocation
		{ get { return landingLocation; } set { landingLocation = value; } }

		internal double LandingAltitude
		{ set { landingAltitude = value; } }

		internal float GlideSlopeAngle
		{ get { return glideSlopeAngle; } set { glideSlopeAngle = value; } }

		internal string Identifier
		{ get { return identifier; } set { identifier = value; } }

		/// <summary>
		/// The ICAO code of the runway's airport.
		/// </summary>
		public string Icao => runway?.Airport?.Definition?.ICAO;
		public string AirportIdentifier => Icao;
		public float MeanGlideSlope => glideSlopeAngle;

		internal float Bearing
		{ get { return bearing; } set { bearing = value; } }
		
		/// <summary>
		/// Without force, this reads the aircraft state, updates the angles and distance, and can
		/// only narrow inRange. With force, measurement is skipped and drawing uses zero height and
		/// lateral offset.
		/// </summary>
		internal void ComputeAngles(bool force = false)
		{
			// An identity frame is taken to mean no runway frame has been set.
			if (tangentFrame == MatrixD.Identity) return;
			
			float hozo = 0;
			float height = 0;

			if (!force)
			{
				var ownShip = UserAircraft.Instance.State;

				var loc = ownShip.Transformation.Translation;

				// dif runs from the aircraft to the runway frame origin; its dot products with
				// Right and Forward give the lateral and along-track components.
				var dif = tangentFrame.Translation - loc;

				var lright = Vector3D.Dot(dif, tangentFrame.Right);
				var lfw = Vector3D.Dot(dif, tangentFrame.Forward);				

				float altitudeDiff = (float)(runway.Definition.LowEnd.Location.Altitude - ownShip.Location.Altitude);
				// The vertical angle is atan(altitude difference / forward component) minus
				// glideSlopeAngle, converted to degrees and wrapped.
				double tan = Math.Atan(altitudeDiff / lfw);
				var verticalToGlidePath = tan - glideSlopeAngle;
				verticalAngle = MathHelper.wrapAngle((float) MathHelper.RadiansToDegrees(verticalToGlidePath));

				// The check is one-sided: any angle below 20 degrees passes, including large
				// negative ones.
				bool correctVertical = verticalAngle < 20;

				var result = Math.Atan(lright / lfw);

				// The geodesic distance is divided by 1760 and scaled by 0.75; e.g. 3520 gives
				// 1.5.
				Distance = (float) ((Coordinate.Distance(ownShip.Location, this.landingLocation) / 1760) * 0.75);

				var distancetolandingMiles = (float) (distance);
				horizontalAngle = MathHelper.wrapAngle((float) MathHelper.RadiansToDegrees(result));

				// Lateral offset is tan(horizontal angle) * distance, later multiplied by 5280;
				// e.g. 0.1 rad at distance 2 gives about 0.2007 * 5280 ≈ 1060.
				var adjacentangle = Math.Tan(result) * distancetolandingMiles;

				var heightDif = (float) (glideSlopeAngle * distancetolandingMiles);

				// inRange can stay true or turn false here but never turn true; it requires a
				// forward component between 0 and 7.5, a horizontal angle under 45 degrees and the
				// vertical check.
				inRange = inRange && lfw > 0 && lfw < 7.5 && Math.Abs(result) * MathHelper.RadiansToDegreesF < 45 && correctVertical;													

				hozo = (float) adjacentangle * 5280;
				height = (float) heightDif * 5280;
			}

			if (force || inRange) {
				var altSetting = StandardAltimeterSetting;

				Vector3D offset;
				// Height plus landing altitude becomes X and the lateral offset becomes Y, both
				// converted from feet to metres.
				offset.X = (height + landingAltitude) * 0.3048;
				offset.Y = hozo * 0.3048;
				offset.Z = 0;

				MatrixD result;
				// An identity matrix built by hand whose translation alone is set before it is
				// moved through the inverse landing frame.
				result.M11 = 1f;
				result.M12 = 0f;
				result.M13 = 0f;
				result.M14 = 0f;
				result.M21 = 0f;
				result.M22 = 1f;
				result.M23 = 0f;
				result.M24 = 0f;
				result.M31 = 0f;
				result.M32 = 0f;
				result.M33 = 1f;
				result.M34 = 0f;
				result.M41 = 0f;
				result.M42 = 0f;
				result.M43 = 0f;
				result.M44 = 1f;
				result.Translation = offset;
				result *= invertTangentFrameLandingPosition;

				// altSetting equals StandardAltimeterSetting, so the pressure correction term in
				// ComputeAltitude is zero.
				var altitude = ComputeAltitude(result, (float)altSetting);
				var glideSlopeIntercept = Vector3D.Transform(new Vector3D(height, hozo, altitude), tangentFrameLandingPosition);

				var max = AltitudeOf(glideSlopeIntercept);
				// The origin is max lowered by half the aircraft's height above the runway end;
				// e.g. aircraft at 1500 and runway at 500 give max − 500. If the intercept lies
				// below the aircraft, both values are rebased on the aircraft altitude instead.
				var origin = AltitudeOf(glideSlopeIntercept) - ((float)(UserAircraft.Instance.State.Location.Altitude - runway.Definition.LowEnd.Location.Altitude)) / 2.0f;

				if (AltitudeOf(glideSlopeIntercept) < UserAircraft.Instance.State.Location.Altitude)
				{
					max = UserAircraft.Instance.State.Location.Altitude;
                    origin = UserAircraft.Instance.State.Location.Altitude - ((float)(UserAircraft.Instance.State.Location.Altitude - runway.Definition.LowEnd.Location.Altitude)) / 2.0f;
                }

				// The cylinder height is max minus the aircraft altitude, which is zero when the
				// intercept lies below the aircraft.
				var obj = GuidanceDrawing.Cylinder(5E-3f, max - UserAircraft.Instance.State.Location.Altitude, gold, origin);
				
				// frame = result × tangentFrameLandingPosition, placing the cylinder back in world
				// space.
				MatrixD.Multiply(ref result, ref tangentFrameLandingPosition, out var frame);
				obj.Frame(frame);
			}
		}

		private const double StandardAltimeterSetting = 29.92;

		/// <summary>
		/// The altitude of a frame's position above the ellipsoid in feet, as an altimeter set to
		/// altimeterSetting (inches of mercury) reads it: about 1000 ft per inch off standard.
		/// </summary>
		private static double ComputeAltitude(MatrixD frame, float altimeterSetting)
		{
			return AltitudeOf(frame.Translation) / 0.3048 + (altimeterSetting - StandardAltimeterSetting) * 1000.0;
		}

		private static double AltitudeOf(Vector3D position)
		{
			Geodesy.WorldToLatLon(Ellipsoid.Default, ref position, out _, out _, out double altitude);
			return altitude;
		}

		private static readonly ColorM4b gold = new ColorM4b(Color.Gold);
		private static readonly ColorM4b magenta = new ColorM4b(Color.Magenta);

		/// <summary>
		/// Draws each non-empty runway polyline through tangentFrame, then a closed rectangle from
		/// the frame origin out to the current distance.
		/// </summary>
		public void Render()
		{
			GuidanceDrawing.SetBlendState(Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend);
			var tangentFrame = this.tangentFrame.ToMatrix();

			for (var i = 0; i < runway.Points2D.Length; ++i)
			{
				var points = runway.Points2D[i];

				if (points.Length == 0) continue;

				var vertex = new Vector3[points.Length];
				for (int j = 0; j < points.Length; ++j)
				{
					// A 2D point (X, Y) maps to (X, 0, −Y), so its Y axis runs along negative Z in
					// the frame.
					var v = new Vector3((float)points[j].X, 0, -(float)points[j].Y);
					Vector3.Transform(ref v, ref tangentFrame, out v);
					vertex[j] = v;
				}

				GuidanceDrawing.DrawLine(true, runwayColor, vertex);
			}

			{
				var vertex = new Vector3[5];
                vertex[0] = new Vector3(0, 0, -1);
                // The rectangle reaches distance × 1760 along X and spans 2 units in Z; e.g.
                // distance 1.5 gives 2640. Vertex 4 repeats vertex 0 to close the outline.
                vertex[1] = new Vector3(distance * 1760, 0, -1);
                vertex[2] = new Vector3(distance * 1760, 0, 1);
                vertex[3] = new Vector3(0, 0, 1);

                Vector3.Transform(ref vertex[0], ref tangentFrame, out vertex[0]);
                Vector3.Transform(ref vertex[1], ref tangentFrame, out vertex[1]);
                Vector3.Transform(ref vertex[2], ref tangentFrame, out vertex[2]);
                Vector3.Transform(ref vertex[3], ref tangentFrame, out vertex[3]);

                vertex[4] = vertex[0]; 

				GuidanceDrawing.DrawLine(true, magenta, vertex);
			}
		}
		
		public float HorizontalAngle
		{
            get { return horizontalAngle; }
            set { horizontalAngle = value; }
        }

        public float VerticalAngle
		{
            get { return verticalAngle; }
            set { verticalAngle = value; }
        }

        public string Name
		{
            get { return runwayName; }
            set { runwayName = value; }
        }

        public float Heading
		{
            get { return magHeading; }
            set { magHeading = value; }
        }

        public bool HasGlideSlope
		{
            get { return hasGlideSlope; }
            set { hasGlideSlope = value; }
        }

        public bool HasLocalizer
		{
            get { return hasLocalizer; }
            set { hasLocalizer = value; }
        }

        public Frequency Frequency
		{
            get { return freq; }
            set { freq = value; }
        }

        public float DistanceToLandingPath
		{
            get { return distanceToLandingPath; }
            set { distanceToLandingPath = value; }
        }

        public float DistanceToLoalizer
		{
            get { return distanceToLoalizer; }
            set { distanceToLoalizer = value; }
        }

        public MatrixD TangentFrame { set => tangentFrame = value; }
        public MatrixD TangentFrameLandingPosition { set => tangentFrameLandingPosition = value; }
        public MatrixD InvertTangentFrameLandingPosition { set => invertTangentFrameLandingPosition = value; }
	}
}
