using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Cloud;
using System.Net.Http;
using RenleLix.Cloud.Models.DataTransfer;
namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// State for one other pilot's aircraft: position reports, smoothing, model loading, label
	/// text, trail points and role flags.
	/// </summary>
	public partial class NetworkedAircraft
	{
		/// <summary>
		/// Most properties below are write-only from outside, because their getters are private, so
		/// callers push values in but only this class reads them.
		/// </summary>
		public NetworkedAircraftFlightState FlightState { get; set; }
		public AirplaneModelState ModelState { private get; set; }
		public NetworkedAircraft.AircraftTextInfo AircraftText { get; set; }
		public string Name { get; private set; }
		public string UserName { get; private set; }
		public string AircraftName { get; private set; }
		public string SituationString { get; private set; }
		public string SituationStringATC { get; private set; }
		public string SituationStringShort { get; private set; }
		public Microsoft.Xna.Framework.Vector3 CurrentVelocity { get; set; }
		public float Distance { private get; set; }
		public float Bearing { private get; set; }
		public Alvatec.InfiniteRunway.AircraftDataModel AircraftDataModel { get; set; }
		public bool TimedOut { private get; set; }
		public double LastUpdate { private get; set; }
		public Guid ID { get; set; }
		public bool Disposed { private get; set; }
		public AirplaneEntity Entity { get; set; }
		public PositionReport CurrentPosition { get; set; }
		/// <summary>
		/// Where the aircraft is: the place of its current position report.
		/// </summary>
		public Coordinate Location { get { return CurrentPosition.Location; } }
		public PositionReport[] AirplanePositions { private get; set; }
		/// <summary>
		/// Queue of recent coordinates, so the oldest entry is the first one dequeued when the
		/// trail is trimmed.
		/// </summary>
		public Queue<Coordinate> LastPositions { get; set; }
		public AircraftBase Aircraft { private get; set; }
		public int RenderIndex { private get; set; }
		public int LoadIndex { private get; set; }
		public TCASState TrafficState { get; set; }
		public float DistanceFromUser { get; set; }
		public bool IsAdmin { private get; set; }
		public bool IsModerator { private get; set; }
		private NetworkedAircraftFlightState state;
		private AirplaneModelState modelState;
		private Alvatec.InfiniteRunway.AircraftDataModel model;
		private NetworkedAircraft.AircraftTextInfo aircraftText;
		private double frameTotalTime;
		/// <summary>
		/// Outside code can read this but only this class can change it.
		/// </summary>
		public double currentDeadReckoningTime { get; private set; }
		/// <summary>
		/// Complete once the session has told who the aircraft is and where it is.
		/// </summary>
		public bool IsDataComplete { get { return Entity != null && CurrentPosition != null; } }
		public System.DateTime EntityInfoUpdateTime { get; internal set; }
		protected int airplaneNameFont;
		private float distance;
		private float bearing;
		private bool timedOut;
		private double lastUpdate;
		private bool disposed;
		private AirplaneEntity entity;
		private PositionReport currentPosition;
		private PositionReport[] airplanePositions;
		private AircraftBase aircraft;
		private Alvatec.InfiniteRunway.Cloud.UserStats userDetails;
		private FlightProgressStrip flightProgressStrip;
		/// <summary>
		/// Shared by every instance, because it is static and is set once in the static
		/// constructor.
		/// </summary>
		private static float snapDistance;
		private int imageGlyphFont;
		/// <summary>
		/// Shared lock object; one instance guards all aircraft, not each aircraft separately.
		/// </summary>
		private static object lockingObject;
		private Stopwatch loadedTimer;
		/// <summary>
		/// Keyed by int, so a second state with the same key replaces the first rather than adding
		/// a duplicate.
		/// </summary>
		private Dictionary<int, AircraftStateInfo> lastAppliedStates;
		private Dictionary<StateHandle, string> StatesByHandle;
		private Dictionary<StateHandle, string> StateNamesByStateHandle;
		private long currentTimeStamp;
		private Stopwatch frameStopwatch;
		private long endTimeStamp;
		private long startTimeStamp;
		private List<AircraftStateInfo> pendingStateInfo;
		private PositionReport lastState;
		private PositionReport newState;
		private PositionReport lastReceivedReport;
		private double lastReceivedAltitude;
		private double reportInterval;
		private double lastReceivedTimeStamp;
		private double distanceFromUser;
		private double currentVelocityKts;
		private static Color adminColor;
		private static Color laurasColor;
		private static Color moderatorColor;
		private Color currentTextColor;
		private string aircraftInfoString;
		private Stopwatch aircraftInfoTimer;
		private int aircraftInfoIndex;
		private StringBuilder aircraftInfo;
		/// <summary>
		/// Trail point lists are public fields, so other code can change them directly without
		/// going through any setter.
		/// </summary>
		public List<NetworkedAircraft.PointItem> intermediatePoints;
		public List<NetworkedAircraft.PointItem> startPoints;
		public List<NetworkedAircraft.PointItem> endPoints;
		private float[] wheelSpinAngles;
		private bool positionReset;
		private float positionTrailUpdateTime;
		private int renderIndex;
		private int loadIndex;
		private TCASState trafficState;
		private float distanceFromUserValue;
		private bool isAdmin;
		private bool isModerator;
		private double deadReckoningTime;
		private DownloadTask downloadTask;
		/// <summary>
		/// The setter is internal, so only code in this assembly can attach a download task.
		/// </summary>
		public DownloadTask DownloadTask { get; internal set; }
		private bool keepAircraftLoaded;
		public bool KeepAircraftLoaded { get; internal set; }
		private PilotState pilotState;
		public System.DateTime LastPilotStateChange { get; private set; }
		public PilotState PilotState { get; private set; }
		public Alvatec.InfiniteRunway.Cloud.UserStats UserDetails { get; }
		public FlightProgressStrip FlightProgressStrip { get; set; }

		/// <summary>
		/// The call sign the session knows the aircraft by.
		/// </summary>
		public string Callsign { get { return Entity != null ? Entity.Name : Name; } }
		/// <summary>
		/// The type designator of the aircraft the pilot flies, when the game knows it.
		/// </summary>
		public string Type
		{
			get
			{
				var model = Entity != null ? AircraftManager.GetAircraftDataModelByID(Entity.AircraftID) : null;
				return model != null ? model.AircraftTypeDesignator : null;
			}
		}
		/// <summary>
		/// The filed flight plan (from the aircraft's flight strip) and its legs.
		/// </summary>
		public FlightPlanInfo FlightPlan { get; set; }
		public List<RouteLeg> Route
		{
			get
			{
				if (FlightPlan == null || FlightPlan.FlightPlanItems == null)
					return null;
				return FlightPlan.FlightPlanItems.Select(x => new RouteLeg { Waypoint = new RouteWaypoint { Name = x.Identifier ?? x.Name, Latitude = x.Location.Latitude, Longitude = x.Location.Longitude }, Alt = x.Altitude }).ToList();
			}
		}
		/// <summary>
		/// The leg after the route's waypoint nearest to the aircraft, or the last leg.
		/// </summary>
		public RouteLeg NextLeg
		{
			get
			{
				var route = Route;
				if (route == null || route.Count == 0 || CurrentPosition == null)
					return null;
				var location = Location;
				int nearest = 0;
				for (int i = 1; i < route.Count; i++)
					if (Coordinate.Distance(location.Latitude, location.Longitude, route[i].Waypoint.Latitude, route[i].Waypoint.Longitude) <
						Coordinate.Distance(location.Latitude, location.Longitude, route[nearest].Waypoint.Latitude, route[nearest].Waypoint.Longitude))
						nearest = i;
				return route[Math.Min(nearest + 1, route.Count - 1)];
			}
		}
		public string To { get { var leg = NextLeg; return leg != null ? leg.Waypoint.Name : FlightPlan != null ? FlightPlan.DestinationAirportCode : null; } }
		public string Sid { get { return ProcedureName(ATCProcedureType.SID); } }
		public string Star { get { return ProcedureName(ATCProcedureType.STAR); } }
		/// <summary>
		/// The filed cruise altitude, in feet.
		/// </summary>
		public int Altitude { get { return FlightPlan != null ? FlightPlan.Altitude : 0; } }
		/// <summary>
		/// Vertical and ground speed of the last report, in metres per second.
		/// </summary>
		public float VSpeed { get; private set; }
		public float GroundSpeed { get; private set; }
		/// <summary>
		/// The same in the units a controller reads: feet, knots and feet per minute. The airspeed is
		/// the indicated one the aircraft reports (in hundredths of m/s, as the ATC messages read it), else its ground speed.
		/// </summary>
		public float CalculatedAltitudeAGL { get { return CurrentPosition == null ? 0 : FlightSimUtils.ConvertMetersToFeet((float)CurrentPosition.Altitude); } }
		public float CalculatedAirSpeed { get { return CurrentPosition != null && CurrentPosition.IndicatedAirspeed > 0 ? FlightSimUtils.ConvertMetersPerSecToKnots(CurrentPosition.IndicatedAirspeed / 100f) : FlightSimUtils.ConvertMetersPerSecToKnots(GroundSpeed); } }
		public float CalculatedVSpeed { get { return FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(VSpeed); } }

		string ProcedureName(ATCProcedureType type)
		{
			var item = FlightPlan == null || FlightPlan.FlightPlanItems == null ? null : FlightPlan.FlightPlanItems.FirstOrDefault(x => x.Type == type);
			return item != null ? item.Name : null;
		}

		/// <summary>
		/// One leg of the filed route: the waypoint it leads to and the altitude filed for it.
		/// </summary>
		public class RouteLeg
		{
			public RouteWaypoint Waypoint { get; set; }
			public int Alt { get; set; }
		}

		public class RouteWaypoint
		{
			public string Name { get; set; }
			public double Latitude { get; set; }
			public double Longitude { get; set; }
		}
		/// <summary>
		/// Runs once before the first use of the type and sets the shared snap distance, lock and
		/// role label colours.
		/// </summary>
		static NetworkedAircraft()
		{
			// Set to 1E+10, so this threshold is effectively exceeded by no realistic distance
			// between positions.
			Alvatec.InfiniteRunway.ATC.NetworkedAircraft.snapDistance = 1E+10f;
			Alvatec.InfiniteRunway.ATC.NetworkedAircraft.lockingObject = new object();
			// Colour components are 0 to 1 floats; this one works out to RGB of about 217, 67, 77.
			Alvatec.InfiniteRunway.ATC.NetworkedAircraft.adminColor = new Microsoft.Xna.Framework.Color(0.85098040f, 0.2627451f, 0.3019608f, 1f);
			Alvatec.InfiniteRunway.ATC.NetworkedAircraft.laurasColor = new Microsoft.Xna.Framework.Color(0.9372549f, 0.2980392f, 0.8156863f, 1f);
			// Blue is 155/255, about 0.608, so this is a mid-intensity pure blue with full alpha.
			Alvatec.InfiniteRunway.ATC.NetworkedAircraft.moderatorColor = new Microsoft.Xna.Framework.Color(0f, 0f, 155f / 255f, 1f);
		}
		/// <summary>
		/// Puts the aircraft's model in the scene: the player's aircraft as the game holds it, in the
		/// livery the player flies; unavailable when the game does not hold that aircraft.
		/// </summary>
		public async void LoadAirplane()
		{
			ModelState = AirplaneModelState.Loading;
			AircraftDataModel = AircraftManager.GetAircraftDataModelByID(Entity.AircraftID);
			if (AircraftDataModel == null)
			{
				ModelState = AirplaneModelState.Unavailable;
				return;
			}
			var aircraft = new AircraftBase();
			aircraft.Initialize(AircraftDataModel, Entity.LiveryID, ApplicationSettings.Instance.TextureQuality, false, ID);
			Aircraft = aircraft;
			ModelState = AirplaneModelState.Available;
		}
		public void LoadAirplaneData()
		{
		}
		/// <summary>
		/// The force parameter defaults to false when a caller leaves it out.
		/// </summary>
		internal void ApplyStateChange(AircraftStateInfo[] aircraftStateInfo, bool force = false)
		{
		}
		private void ApplyStateChange(AircraftStateInfo item, bool force, bool addToLastAppliedState = true)
		{
		}
		/// <summary>
		/// Takes a report of the session: the world position (earth-centred metres) gives latitude,
		/// longitude and altitude; the world velocity gives ground and vertical speed, and the track
		/// (radians from north, east positive), which the map also takes for the heading.
		/// </summary>
		internal void UpdatePosition(PositionReport airplanePosition)
		{
			var world = new Vector3D(airplanePosition.XPosition, airplanePosition.YPosition, airplanePosition.ZPosition);
			Geodesy.WorldToLatLon(Ellipsoid.Default, ref world, out double latitude, out double longitude, out double altitude);
			airplanePosition.Latitude = MathHelperD.ToDegrees(latitude);
			airplanePosition.Longitude = MathHelperD.ToDegrees(longitude);
			airplanePosition.Altitude = altitude;
			CurrentVelocity = new Vector3(airplanePosition.XVelocity, airplanePosition.YVelocity, airplanePosition.ZVelocity);
			var up = Vector3.Normalize(new Vector3((float)world.X, (float)world.Y, (float)world.Z));
			VSpeed = Vector3.Dot(CurrentVelocity, up);
			GroundSpeed = (CurrentVelocity - VSpeed * up).Length();
			airplanePosition.VerticalSpeed = VSpeed;
			var east = Vector3.Normalize(Vector3.Cross(Vector3.UnitZ, up));
			if (GroundSpeed > 0)
				airplanePosition.Track = airplanePosition.Yaw = (float)Math.Atan2(Vector3.Dot(CurrentVelocity, east), Vector3.Dot(CurrentVelocity, Vector3.Cross(up, east)));
			FlightState = airplanePosition.IsOnGround ? NetworkedAircraftFlightState.Ground : NetworkedAircraftFlightState.Airborne;
			CurrentPosition = airplanePosition;
			if (LastPositions == null)
				LastPositions = new Queue<Coordinate>();
			LastPositions.Enqueue(airplanePosition.Location);
			while (LastPositions.Count > 100)
				LastPositions.Dequeue();
		}
		/// <summary>
		/// The out parameter must be assigned on every return path, so it starts as the zero
		/// vector.
		/// </summary>
		private void GetPosition(ref Coordinate location, out Vector3D position)
		{
			position = default(Vector3D);
		}
		public void ForceLastReceivedDataTime()
		{
		}
		/// <summary>
		/// Once the session has told who and where the aircraft is, its model is queued to load; the
		/// loaded model stands where and as the last report has it.
		/// </summary>
		public void Update(float dt)
		{
			// A replay's pilot is flown by the user's aircraft, so, as on the map, it has no model of
			// its own.
			if (ModelState == AirplaneModelState.NotLoaded && IsDataComplete && !(CloudService.ReplayMode && ID == LiveReplaySystem.UserID))
			{
				ModelState = AirplaneModelState.PendingLoad;
				ATCManager.Instance.AirplaneLoader.QueueAirplaneLoad(this);
			}
			if (Aircraft?.CurrentModel == null || CurrentPosition == null)
				return;
			var report = CurrentPosition;
			var rotation = Matrix.CreateFromQuaternion(new Quaternion(report.OrientationX, report.OrientationY, report.OrientationZ, report.OrientationW));
			var world = new MatrixD(rotation.M11, rotation.M12, rotation.M13, 0, rotation.M21, rotation.M22, rotation.M23, 0,
				rotation.M31, rotation.M32, rotation.M33, 0, report.XPosition, report.YPosition, report.ZPosition, 1);
			Aircraft.CurrentModel.SetTransform(ref world);
			Aircraft.CurrentModel.SetVisibility(true);
		}
		private void ProcessPositionUpdate(float dt)
		{
		}
		internal void Dispose()
		{
			DestroyAirplaneModel();
		}
		/// <summary>
		/// Takes the aircraft's model out of the scene.
		/// </summary>
		public void DestroyAirplaneModel()
		{
			Aircraft?.Destroy();
			Aircraft = null;
			ModelState = AirplaneModelState.NotLoaded;
		}
		internal void PositionReset(DateTime resetTime)
		{
		}
		private void UpdateAircraftInfo()
		{
		}
		private void UpdatePositionTrail()
		{
		}
		/// <summary>
		/// One trail point: a world position and the colour to draw it with.
		/// </summary>
		public class PointItem
		{
			private Color color;
			public Alvatec.Framework.Vector3D Position { get; internal set; }
			public Color Color { get; internal set; }
		}
		/// <summary>
		/// On-screen label for one aircraft: text lines, fade targets and current opacities, colour
		/// and flags.
		/// </summary>
		public class AircraftTextInfo
		{
			private StringBuilder line1;
			private StringBuilder[] subInfo;
			private bool showSquare;
			private bool showText;
			private int subInfoIndex;
			private float targetSquareOpacity;
			private float squareOpacity;
			private float targetTextOpacity;
			private float textOpacity;
			private bool flash;
			private Color color;
			private bool networkIssue;
			private bool textColliding;
			private float targetUpperTextOpacity;
			private float upperTextOpacity;
			private string groupGlyph;
			/// <summary>
			/// Write-only from outside: callers set the square position and only this class reads
			/// it.
			/// </summary>
			public Vector2 SquarePosition { set; private get; }
			public StringBuilder Line1 { private get; set; }
			public StringBuilder[] SubInfo { private get; set; }
			public bool ShowSquare { private get; set; }
			public bool ShowText { private get; set; }
			public int SubInfoIndex { private get; set; }
			public float TargetSquareOpacity { private get; set; }
			/// <summary>
			/// Each Target value is paired with a current value, so opacity can move toward the
			/// target over time instead of jumping.
			/// </summary>
			public float SquareOpacity { private get; set; }
			public float TargetTextOpacity { private get; set; }
			public float TextOpacity { private get; set; }
			public bool Flash { get; internal set; }
			public Color Color { get; internal set; }
			public bool NetworkIssue { get; internal set; }
			public Microsoft.Xna.Framework.Vector3 TextPosition { get; internal set; }
			public bool TextColliding { get; internal set; }
			public float TargetUpperTextOpacity { get; internal set; }
			public float UpperTextOpacity { get; internal set; }
			public string GroupGlyph { get; internal set; }
			internal void Reset()
			{
			}
		}
	}
}
