/*
 * Two enums with implicit sequential values. ATCEntityType, marked Flags, runs from Ground = 0 to
 * Unused = 11. ATCGuidanceType runs from Unknown = 0 to GPS = 6.
 */
using System;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
	[Flags]
	public enum ATCEntityType
    {
        Ground,
        Tower,
        Unicom,
        Clearance,
        Approach,
        Departure,
        Center,
        ATIS,
        Aircraft,
        Recorded,
        Unknown,
        Unused,
    }

    public enum ATCGuidanceType
    {
        Unknown,
        FlightFollowing,
        RadarVectors,
        ILS,
        Visual,
        Local,
        GPS,
    }
}
