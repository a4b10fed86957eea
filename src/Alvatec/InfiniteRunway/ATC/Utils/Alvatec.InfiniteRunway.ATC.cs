/*
 * Defines the shared data shapes, math helpers and enumerations used by the ATC code.
 * Data-contract classes carry violation, logbook and statistics records for serialization, and
 * LogbookEntries and DetailedStatsInfo nest arrays of the item types. An ellipsoid description,
 * Geodesy conversions and a 3D vector struct work together: the conversions take an Ellipsoid plus
 * a Vector3D passed by ref and hand results back through out parameters. Log keeps its state in
 * static fields shared by every caller, and each of its logging methods, SendLog included, is
 * compiled away unless DEBUG or DEBUG_LOGGING is defined.
 */
namespace Alvatec.InfiniteRunway.ATC.Utils
{
	/// <summary>
	/// Under DataContractAttribute only members marked DataMemberAttribute take part in
	/// serialization. Date, Type and FlightID are in the contract; DateString and TypeString are
	/// not.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class ViolationItem
	{
		/// <summary>
		/// DateTimeOffset keeps the UTC offset it was given, so two items for the same instant can
		/// carry different offsets. An unset value is DateTimeOffset.MinValue with a zero offset.
		/// </summary>
		private System.DateTimeOffset date;

		private string dateString;

		/// <summary>
		/// Held as a plain int, so the serializer accepts any integer here. Nothing at the type
		/// level limits it to a fixed set.
		/// </summary>
		private int type;

		private string flightID;

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern System.DateTimeOffset Date { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		/// <summary>
		/// Read-only and outside the data contract, so a serializer round trip neither writes nor
		/// restores it.
		/// </summary>
		public extern string DateString { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern int Type { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		/// <summary>
		/// Like DateString, it has no DataMemberAttribute and never appears in the serialized form.
		/// </summary>
		public extern string TypeString { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern string FlightID { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ViolationItem()
		{
		}
	}

	/// <summary>
	/// Groups two record arrays for one statistics payload. Either array can be null after
	/// deserialization if the payload leaves it out.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class DetailedStatsInfo
	{
		/// <summary>
		/// Element type GhostingItem is shared with LogbookEntries.ATCReports, so a change to that
		/// type affects both payloads.
		/// </summary>
		private Alvatec.InfiniteRunway.ATC.Utils.GhostingItem[] ghostings;

		private Alvatec.InfiniteRunway.ATC.Utils.ViolationItem[] violations;

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern Alvatec.InfiniteRunway.ATC.Utils.GhostingItem[] Ghostings { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern Alvatec.InfiniteRunway.ATC.Utils.ViolationItem[] Violations { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DetailedStatsInfo()
		{
		}
	}

	/// <summary>
	/// One row of a logbook listing. Every property carries DataMemberAttribute, so renaming a
	/// property changes the serialized member name unless a Name is set on the attribute.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class LogbookEntryInfo
	{
		private int rowNum;

		private string id;

		private string aircraftID;

		private System.DateTimeOffset date;

		/// <summary>
		/// Day and night durations are doubles, not TimeSpan, so their unit is fixed only by the
		/// code that fills them.
		/// </summary>
		private double dayTime;

		private double nightTime;

		/// <summary>
		/// Counts are plain ints with no range check at this level, so negative values deserialize
		/// without error.
		/// </summary>
		private int landingCount;

		private string originAirport;

		private string destinationAirport;

		private int violationsCount;

		private int atcReportsCount;

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern int RowNum { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern string ID { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern string AircraftID { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern System.DateTimeOffset Date { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern double DayTime { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern double NightTime { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern int LandingCount { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern string OriginAirport { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern string DestinationAirport { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern int ViolationsCount { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern int ATCReportsCount { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LogbookEntryInfo()
		{
		}
	}

	/// <summary>
	/// A single page of logbook results together with paging totals and the related report and
	/// violation arrays.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class LogbookEntries
	{
		/// <summary>
		/// TotalCount, PageIndex and TotalPages are independent fields. Nothing in this class keeps
		/// them consistent with each other or with the length of Flights.
		/// </summary>
		private int totalCount;

		private int pageIndex;

		private int totalPages;

		private Alvatec.InfiniteRunway.ATC.Utils.LogbookEntryInfo[] flights;

		/// <summary>
		/// ATC reports use the GhostingItem element type, the same one DetailedStatsInfo.Ghostings
		/// uses.
		/// </summary>
		private Alvatec.InfiniteRunway.ATC.Utils.GhostingItem[] atcReports;

		private Alvatec.InfiniteRunway.ATC.Utils.ViolationItem[] violations;

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern int TotalCount { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern int PageIndex { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern int TotalPages { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern Alvatec.InfiniteRunway.ATC.Utils.LogbookEntryInfo[] Flights { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern Alvatec.InfiniteRunway.ATC.Utils.GhostingItem[] ATCReports { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.Serialization.DataMemberAttribute]
		public extern Alvatec.InfiniteRunway.ATC.Utils.ViolationItem[] Violations { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LogbookEntries()
		{
		}
	}

	/// <summary>
	/// Describes a reference ellipsoid by its two semi-axes and exposes the quantities derived from
	/// them. Geodesy takes an instance of it as the first argument of its world-position
	/// conversions.
	/// </summary>
	internal class Ellipsoid
	{
		/// <summary>
		/// Static readonly, so this and earthMeanRadius can be assigned only in a field initializer
		/// or in the static constructor. After that they stay fixed for the whole process.
		/// </summary>
		private static readonly Alvatec.InfiniteRunway.ATC.Utils.Ellipsoid wgs84;

		private static readonly Alvatec.InfiniteRunway.ATC.Utils.Ellipsoid earthMeanRadius;

		private double semiMajorAxis;

		private double semiMinorAxis;

		/// <summary>
		/// The squared axes are stored as their own values, so callers read them directly instead
		/// of recomputing a*a and b*b.
		/// </summary>
		private double semiMajorAxisSquared;

		private double semiMinorAxisSquared;

		/// <summary>
		/// By the standard definitions with a the semi-major and b the semi-minor axis, flattening
		/// is (a-b)/a and inverse flattening is its reciprocal. For example, a=10 and b=8 give 0.2
		/// and 5; equal axes give 0, and the reciprocal is then infinite.
		/// </summary>
		private double flattening;

		private double inverseFlattening;

		private double firstEccentricity;

		/// <summary>
		/// By the standard definitions, the first eccentricity squared is (a²-b²)/a² and the second
		/// is (a²-b²)/b². With a=10 and b=8 these are 36/100=0.36 and 36/64=0.5625.
		/// </summary>
		private double firstEccentricitySquared;

		private double secondEccentricity;

		private double secondEccentricitySquared;

		private double meanRadius;

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Ellipsoid Wgs84 { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Ellipsoid EarthMeanRadius { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		/// <summary>
		/// A third static accessor beside Wgs84 and EarthMeanRadius. Code that reads Default does
		/// not name which ellipsoid it gets.
		/// </summary>
		public static extern Alvatec.InfiniteRunway.ATC.Utils.Ellipsoid Default { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		/// <summary>
		/// The private setters let only code inside Ellipsoid change these values. To every other
		/// class an instance is read-only.
		/// </summary>
		public extern double SemiMajorAxis { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double SemiMinorAxis { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double SemiMajorAxisSquared { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double SemiMinorAxisSquared { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double Flattening { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double InverseFlattening { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double FirstEccentricity { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double FirstEccentricitySquared { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double SecondEccentricity { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double SecondEccentricitySquared { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		public extern double MeanRadius { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set; }

		/// <summary>
		/// The only public constructor takes the two semi-axes. The squared, flattening and
		/// eccentricity properties have no public setters, so callers cannot supply them
		/// separately.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Ellipsoid(double semiMajorAxis, double semiMinorAxis)
		{
		}

		/// <summary>
		/// The runtime runs the static constructor once, before the first static member access or
		/// the first instance is created. Static readonly fields get their values here at the
		/// latest.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Ellipsoid()
		{
		}
	}

	/// <summary>
	/// Stateless static conversions between world-space vectors, surface normals and
	/// latitude/longitude, each taking its shape from an Ellipsoid argument.
	/// </summary>
	internal class Geodesy
	{
		/// <summary>
		/// The vector is passed by ref so the 24-byte struct is not copied per call. Latitude,
		/// longitude and altitude come back as out parameters, and the parameter names mark the
		/// angles as radians, so a caller multiplies by 180/π for degrees.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static extern void WorldToLatLon(Alvatec.InfiniteRunway.ATC.Utils.Ellipsoid ellipsoid, ref Alvatec.InfiniteRunway.ATC.Utils.Vector3D worldPosition, out double latitudeInRadians, out double longitudeInRadians, out double altitude);

		/// <summary>
		/// Produces a normal vector and an altitude instead of angles. Its output can be fed to
		/// NormalToLatLon when angles are needed later.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static extern void WorldToNormal(Alvatec.InfiniteRunway.ATC.Utils.Ellipsoid ellipsoid, ref Alvatec.InfiniteRunway.ATC.Utils.Vector3D worldPosition, out Alvatec.InfiniteRunway.ATC.Utils.Vector3D normal, out double altitude);

		/// <summary>
		/// Takes no Ellipsoid, so its result depends only on the direction of the vector passed in.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static extern void NormalToLatLon(ref Alvatec.InfiniteRunway.ATC.Utils.Vector3D normal, out double latitudeInRadians, out double longitudeInRadians);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Geodesy()
		{
		}
	}

	/// <summary>
	/// A mutable value type: assignment, passing by value and property reads all produce
	/// independent copies.
	/// </summary>
	internal struct Vector3D
	{
		/// <summary>
		/// These shared instances are private and reachable only through the getter properties
		/// below. Because the type is a struct, each getter returns a copy, so a caller who changes
		/// the returned value cannot alter the stored one.
		/// </summary>
		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D zero;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D one;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D unitX;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D unitY;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D unitZ;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D up;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D down;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D right;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D left;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D forward;

		private static Alvatec.InfiniteRunway.ATC.Utils.Vector3D backward;

		/// <summary>
		/// X, Y and Z are public mutable fields, so any holder of a variable can change a component
		/// in place. Holders of a copy cannot affect the original.
		/// </summary>
		public double X;

		public double Y;

		public double Z;

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D Zero { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D One { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D UnitX { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D UnitY { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D UnitZ { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		/// <summary>
		/// Up, Down, Right, Left, Forward and Backward are separate fields from the unit axes.
		/// Which axis each one points along is fixed only where they are assigned.
		/// </summary>
		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D Up { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D Down { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D Right { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D Left { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D Forward { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern Alvatec.InfiniteRunway.ATC.Utils.Vector3D Backward { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Vector3D(double x, double y, double z)
		{
			// A struct constructor must assign every field before returning. All three are set
			// here, so new Vector3D(1, 2, 3) yields X=1, Y=2, Z=3.
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// Any change an instance method makes to a value read straight from a property such as Up
		/// lands on a temporary copy. Store the value in a local first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Normalize()
		{
		}

		/// <summary>
		/// The static overloads read the input by ref and write a separate out result, so the
		/// source vector is left as an independent value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static extern void Normalize(ref Alvatec.InfiniteRunway.ATC.Utils.Vector3D value, out Alvatec.InfiniteRunway.ATC.Utils.Vector3D result);

		/// <summary>
		/// Same as the two-argument overload, with an extra out parameter that hands the length
		/// back to the caller.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static extern void Normalize(ref Alvatec.InfiniteRunway.ATC.Utils.Vector3D value, out Alvatec.InfiniteRunway.ATC.Utils.Vector3D result, out double length);

		/// <summary>
		/// Runs once per process before first use and is the only place the static presets can be
		/// set outside field initializers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Vector3D()
		{
		}
	}
}

namespace Alvatec.InfiniteRunway.ATC.Logging
{
	/// <summary>
	/// A process-wide logger: all state is static, so every caller shares one writer, one entry
	/// list and one set of event subscribers.
	/// </summary>
	public class Log
	{
		/// <summary>
		/// Protected, so derived classes read and write the same static flag that Enabled sets.
		/// </summary>
		protected static bool m_enabled;

		/// <summary>
		/// Public and mutable, so any caller can add to or clear the entry list directly, without
		/// going through LastLogEntries.
		/// </summary>
		public static System.Collections.Generic.List<string> lastLogEntries;

		/// <summary>
		/// A single static writer shared by every thread and every logging call.
		/// </summary>
		private static System.IO.StreamWriter _Writer;

		private static System.Diagnostics.Stopwatch stopwatch;

		/// <summary>
		/// eventViewerEnabled, EventSource and EventLogType together hold the event-log settings.
		/// EnableEventViewer is the public setter for the flag.
		/// </summary>
		private static bool eventViewerEnabled;

		private static string EventSource;

		private static string EventLogType;

		/// <summary>
		/// A public static field with no accessor, so setting it takes effect at once and raises no
		/// notification.
		/// </summary>
		public static bool DisableConsoleOutput;

		/// <summary>
		/// A static event with explicit add and remove accessors. Subscriptions last for the life
		/// of the process unless removed with -=.
		/// </summary>
		public static event System.EventHandler<Alvatec.InfiniteRunway.ATC.Logging.LogEntryEventArgs> LogEntryAdded
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			add
			{
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		/// <summary>
		/// Also static with explicit accessors, kept apart from LogEntryAdded so each gets its own
		/// list of subscribers.
		/// </summary>
		public static event System.EventHandler SendLogRequested
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			add
			{
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		/// <summary>
		/// Write-only from outside. Enabled can be set but not read through this property.
		/// </summary>
		public static extern bool Enabled { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		/// <summary>
		/// Exposes the entries as a string array, while lastLogEntries above is the
		/// List&lt;string&gt; form.
		/// </summary>
		public static extern string[] LastLogEntries { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

		public static extern bool EnableEventViewer { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

		/// <summary>
		/// With two Conditional attributes, a call is compiled in if either DEBUG or DEBUG_LOGGING
		/// is defined where the caller is built. Otherwise the call and the evaluation of its
		/// arguments are both dropped, so arguments must not carry side effects the program relies
		/// on.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		[System.Diagnostics.ConditionalAttribute("DEBUG_LOGGING")]
		public static void Debug(Alvatec.InfiniteRunway.ATC.Logging.Log.eLogLevel level, string Format, params object[] objs)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		[System.Diagnostics.ConditionalAttribute("DEBUG_LOGGING")]
		public static void DebugOrange(string Format, params object[] objs)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		[System.Diagnostics.ConditionalAttribute("DEBUG_LOGGING")]
		public static void DebugGreen(string Format, params object[] objs)
		{
		}

		/// <summary>
		/// Error is conditional like the Debug methods, so builds without DEBUG or DEBUG_LOGGING
		/// drop its calls.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		[System.Diagnostics.ConditionalAttribute("DEBUG_LOGGING")]
		public static void Error(string Format, params object[] objs)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		[System.Diagnostics.ConditionalAttribute("DEBUG_LOGGING")]
		public static void Debug(string Format, params object[] objs)
		{
		}

		/// <summary>
		/// Internal and conditional, so only this assembly can call it, and its calls are removed
		/// too unless one of the two symbols is defined.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Diagnostics.ConditionalAttribute("DEBUG")]
		[System.Diagnostics.ConditionalAttribute("DEBUG_LOGGING")]
		internal static void SendLog()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Log()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Log()
		{
		}

		/// <summary>
		/// Normal is 0 and is therefore the default value of an unset level.
		/// </summary>
		public enum eLogLevel
		{
			Normal = 0,
			Success = 1,
			Warning = 2,
			Error = 3,
		}
	}
}

namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// Members run from 0 to 11 in steps of one. Ground is 0, so it is also the default value of
	/// the type.
	/// </summary>
	[System.FlagsAttribute]
	public enum ATCEntityType
	{
		Ground = 0,
		Tower = 1,
		Unicom = 2,
		Clearance = 3,
		Approach = 4,
		Departure = 5,
		Center = 6,
		ATIS = 7,
		Aircraft = 8,
		Recorded = 9,
		Unknown = 10,
		Unused = 11,
	}

	/// <summary>
	/// Unknown is 0, so an unset guidance value reads as Unknown.
	/// </summary>
	public enum ATCGuidanceType
	{
		Unknown = 0,
		FlightFollowing = 1,
		RadarVectors = 2,
		ILS = 3,
		Visual = 4,
		Local = 5,
		GPS = 6,
	}

	/// <summary>
	/// Marked for both protobuf-net and data-contract serialization, so member values are stored in
	/// serialized data and must not be renumbered. No member has the value 4.
	/// </summary>
	[ProtoBuf.ProtoContractAttribute]
	[System.Runtime.Serialization.DataContractAttribute]
	public enum ATCProcedureType
	{
		[ProtoBuf.ProtoEnumAttribute]
		[System.Runtime.Serialization.EnumMemberAttribute]
		SID = 0,
		[ProtoBuf.ProtoEnumAttribute]
		[System.Runtime.Serialization.EnumMemberAttribute]
		STAR = 1,
		[ProtoBuf.ProtoEnumAttribute]
		[System.Runtime.Serialization.EnumMemberAttribute]
		Approach = 2,
		[ProtoBuf.ProtoEnumAttribute]
		[System.Runtime.Serialization.EnumMemberAttribute]
		Track = 3,
		[ProtoBuf.ProtoEnumAttribute]
		[System.Runtime.Serialization.EnumMemberAttribute]
		Unknown = 5,
	}

	/// <summary>
	/// Maintain is 0 and so is the default.
	/// </summary>
	[ProtoBuf.ProtoContractAttribute]
	public enum AirspeedDifference
	{
		[ProtoBuf.ProtoEnumAttribute]
		Maintain = 0,
		[ProtoBuf.ProtoEnumAttribute]
		Increase = 1,
		[ProtoBuf.ProtoEnumAttribute]
		Reduce = 2,
	}

	/// <summary>
	/// Below is 0 and is the default, not Maintain. An unset requirement therefore reads as Below.
	/// </summary>
	[ProtoBuf.ProtoContractAttribute]
	public enum AirspeedRequirement
	{
		[ProtoBuf.ProtoEnumAttribute]
		Below = 0,
		[ProtoBuf.ProtoEnumAttribute]
		Maintain = 1,
		[ProtoBuf.ProtoEnumAttribute]
		Above = 2,
	}

	/// <summary>
	/// Climb is 0, so an unset change reads as Climb rather than Maintain.
	/// </summary>
	[ProtoBuf.ProtoContractAttribute]
	public enum AltitudeChange
	{
		[ProtoBuf.ProtoEnumAttribute]
		Climb = 0,
		[ProtoBuf.ProtoEnumAttribute]
		Descend = 1,
		[ProtoBuf.ProtoEnumAttribute]
		Maintain = 2,
	}

	/// <summary>
	/// TCP is 0 and so is the default protocol.
	/// </summary>
	public enum ConnectionProtocol
	{
		TCP = 0,
		UDP = 1,
	}

	/// <summary>
	/// Offline is 0, so a freshly created state reads as Offline.
	/// </summary>
	public enum ConnectionState
	{
		Offline = 0,
		Connecting = 1,
		Online = 2,
	}

	/// <summary>
	/// The underlying type is byte, so every value must lie in 0 to 255. The values are not
	/// contiguous, so stepping through them by incrementing hits undefined values.
	/// </summary>
	public enum DeliveryMethod : byte
	{
		Unknown = 0,
		Unreliable = 1,
		UnreliableSequenced = 2,
		ReliableUnordered = 34,
		ReliableSequenced = 35,
		ReliableOrdered = 67,
	}

	/// <summary>
	/// StraightOut follows the four compass values as 4.
	/// </summary>
	public enum DepartureDirection
	{
		North = 0,
		East = 1,
		South = 2,
		West = 3,
		StraightOut = 4,
	}

	/// <summary>
	/// The numeric order runs against the digit in the names: Level3 is 0 and Level0 is 3, and
	/// default(DisciplinaryActionType) is Level3.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	[ProtoBuf.ProtoContractAttribute]
	public enum DisciplinaryActionType
	{
		[System.Runtime.Serialization.EnumMemberAttribute]
		[ProtoBuf.ProtoEnumAttribute]
		Level3 = 0,
		[System.Runtime.Serialization.EnumMemberAttribute]
		[ProtoBuf.ProtoEnumAttribute]
		Level2 = 1,
		[System.Runtime.Serialization.EnumMemberAttribute]
		[ProtoBuf.ProtoEnumAttribute]
		Level1 = 2,
		[System.Runtime.Serialization.EnumMemberAttribute]
		[ProtoBuf.ProtoEnumAttribute]
		Level0 = 3,
	}

	/// <summary>
	/// TooManyUsers is 0, so an unset reason reads as TooManyUsers.
	/// </summary>
	[ProtoBuf.ProtoContractAttribute]
	public enum DisconnectionReason
	{
		[ProtoBuf.ProtoEnumAttribute]
		TooManyUsers = 0,
		[ProtoBuf.ProtoEnumAttribute]
		UserAlreadyConnected = 1,
		[ProtoBuf.ProtoEnumAttribute]
		FrequencyAlreadyInUse = 2,
		[ProtoBuf.ProtoEnumAttribute]
		ServerRules = 3,
	}

	/// <summary>
	/// VFR is 0 and so is the default plan type.
	/// </summary>
	[ProtoBuf.ProtoContractAttribute]
	public enum FlightPlanType
	{
		[ProtoBuf.ProtoEnumAttribute]
		VFR = 0,
		[ProtoBuf.ProtoEnumAttribute]
		IFR = 1,
	}

	/// <summary>
	/// Unknown is 0, so a state that was never set reads as Unknown.
	/// </summary>
	[ProtoBuf.ProtoContractAttribute]
	public enum FlightState
	{
		[ProtoBuf.ProtoEnumAttribute]
		Unknown = 0,
		[ProtoBuf.ProtoEnumAttribute]
		Taxiway = 1,
		[ProtoBuf.ProtoEnumAttribute]
		Flying = 2,
	}

	/// <summary>
	/// No serialization attributes here, unlike the protobuf enums above. Unknown is 0 and is the
	/// default.
	/// </summary>
	public enum FuelState
	{
		Unknown = 0,
		Normal = 1,
		Minimum = 2,
		Emergency = 3,
	}

	/// <summary>
	/// Adds a ToString overload taking a flag. Implementers keep object.ToString() as well, so each
	/// call site chooses which one it gets.
	/// </summary>
	public interface ISynthesizable
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string ToString(bool synthesizable);
	}

	/// <summary>
	/// Internal, so only code in this assembly can use it. Landing is 0 and is the default.
	/// </summary>
	internal enum LandingType
	{
		Landing = 0,
		Option = 1,
	}

}
