/*
 * Values run from 1 to 20 with no repeats. Because they are static readonly rather than const,
 * they can't be used as switch case labels. State is serialized as protobuf member 3, so these
 * numbers end up in stored and transmitted strips, and renumbering one makes existing data point
 * to a different meaning. ATCFlightStrip's convenience getters read keys 5, 7, 9, 10, 12 and 13.
 */
namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// Keys into ATCFlightStrip.State, each naming its own dictionary entry.
	/// </summary>
	public class EntityState
	{
		// this isn't really "state", but putting it here for convenience
		public static readonly int PatternPosition = 1;
		public static readonly int PatternEntry = 2;
		public static readonly int DepartureDirection = 3;
		public static readonly int TakeoffType = 4;
		public static readonly int PatternHand = 5;
		public static readonly int LandingType = 6;

		public static readonly int CurrentRunway = 7;
		public static readonly int CurrentAirport = 8;

		public static readonly int AssignedHeading = 9;
		public static readonly int AssignedAltitude = 10;
		public static readonly int PendingTakeoffClearance = 11;
		public static readonly int AssignedAirspeed = 12;

		public static readonly int AirspeedRequirement = 13;

		public static readonly int ATCGuidance = 14;

		public static readonly int FuelState = 15;
		public static readonly int FlightTime = 16;

		public static readonly int Hold = 17;

		public static readonly int ATISInformation = 18;

		public static readonly int ProcedureName = 19;
		public static readonly int ProcedureType = 20;
	}
}
