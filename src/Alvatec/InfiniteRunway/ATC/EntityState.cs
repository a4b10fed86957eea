namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// Keys into ATCFlightStrip.State. None of these fields is assigned here, so every one reads as
	/// zero and all name the same dictionary entry.
	/// </summary>
	public class EntityState
	{
		// this isn't really "state", but putting it here for convenience
		public static readonly int PatternPosition;
		public static readonly int PatternEntry;
		public static readonly int DepartureDirection;
		public static readonly int TakeoffType;
		public static readonly int PatternHand;
		public static readonly int LandingType;

		public static readonly int CurrentRunway;
		public static readonly int CurrentAirport;

		public static readonly int AssignedHeading;
		public static readonly int AssignedAltitude;
		public static readonly int PendingTakeoffClearance;
		public static readonly int AssignedAirspeed;

		public static readonly int AirspeedRequirement;

		public static readonly int ATCGuidance;

		public static readonly int FuelState;
		public static readonly int FlightTime;

		public static readonly int Hold;

		public static readonly int ATISInformation;

		/// <summary>
		/// ProcedureName and ProcedureType are keys like the rest; the values stored under them are
		/// strings.
		/// </summary>
		public static readonly int ProcedureName;
		public static readonly int ProcedureType;
	}
}
