/*
 * Declares protobuf-serializable enums for ramp sizes, start location kinds and taxiway light
 * kinds, plus a struct that pairs serialized waypoint bytes with a runtime type. Several enum
 * members are aliases that share another member's number, so they are stored identically and
 * cannot be told apart after reading.
 */
using System;

using Alvatec;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
   	public enum RampSize
    {
        [ProtoEnum] None = 0,
        [ProtoEnum] A = 1,
        [ProtoEnum] B = 2,
        [ProtoEnum] C = 3,
        [ProtoEnum] D = 4,
        [ProtoEnum] E = 5,
        [ProtoEnum] F = 6,
        [ProtoEnum] RampSmall = 7,
        /// <summary>
        /// Unknown equals None (0), and the aliases below reuse the letter codes; for example,
        /// Medium is B (2).
        /// </summary>
        [ProtoEnum] Unknown = None,
        [ProtoEnum] Small = A,
        [ProtoEnum] Medium = B,
        [ProtoEnum] Large = C,
        [ProtoEnum] Heavy = D,
        [ProtoEnum] VeryHeavy = E,
        /// <summary>
        /// VeryHeavy and HeavyAirliner both equal E (5), so they cannot be distinguished once
        /// stored.
        /// </summary>
        [ProtoEnum] HeavyAirliner = E,
        [ProtoEnum] Extreme = F
    }

    [ProtoContract]
    public enum RampStartType
    {
        [ProtoEnum] Misc = 0,
        [ProtoEnum] Gate = 1,
        [ProtoEnum] Tie_Down = 2,
        [ProtoEnum] Hangar = 3 ,
        /// <summary>The scenery editor's name for a new start location's kind.</summary>
        [ProtoEnum] OtherActive = Misc,
    }

    [ProtoContract]
    public enum TaxiwayLightType
    {
        [ProtoEnum] None = 0,
        /// <summary>
        /// Light kinds start at 101, and each carries a PropertyGrid attribute with readable text.
        /// </summary>
        [ProtoEnum] [PropertyGrid(false, "Taxiway Centerline Lights")] TaxiwayCenterlineLights = 101,
        [ProtoEnum] [PropertyGrid(false, "Taxiway Edge Lights")] TaxiwayEdgeLights = 102,
        [ProtoEnum] [PropertyGrid(false, "Hold Lights")] HoldLights = 103,
        [ProtoEnum] [PropertyGrid(false, "Pulsating Amber Lights")] PuslatingAmberLights = 104,
        [ProtoEnum] [PropertyGrid(false, "Runway Safety Zone Centerline Lights")] RunwaySafetyZoneCenterlineLights = 105,
        [ProtoEnum] [PropertyGrid(false, "Critical Zone Lights")] CritizalZoneLights = 106,
        [ProtoEnum] Centerline = TaxiwayCenterlineLights,
        [ProtoEnum] Taxiway_Lights = TaxiwayEdgeLights,
        [ProtoEnum] Centerline_Orange = RunwaySafetyZoneCenterlineLights,
        /// <summary>
        /// The lead kinds form a separate block starting at 200, with no PropertyGrid text.
        /// </summary>
        [ProtoEnum] LeadOff = 200,
        [ProtoEnum] LeadOn = 201,
        [ProtoEnum] LeadOn_with_CenterLine = 202
    }

    [ProtoContract]
    public struct WaypointWrapper
    {
		/// <summary>
		/// Field 1 holds the waypoint as bytes, and field 2 records which type those bytes belong
		/// to.
		/// </summary>
		[ProtoMember(1)]
		public byte[] serializedWpt;
		[ProtoMember(2)]
		public System.Type wptType;
    }
    
}
