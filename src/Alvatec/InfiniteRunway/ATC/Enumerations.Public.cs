/*
 * Declares the enumerations shared by the ATC code: weather kinds and descriptors, message
 * visibility flags, reminder and speed request kinds, platforms, traffic pattern stages and hands,
 * and user roles. Those marked DataContract or ProtoContract can go through the data contract or
 * protobuf-net serializers. protobuf-net writes an enum as its number, so for members with
 * implicit values the declared order sets what is written.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [ProtoContract]
    public enum Precipitation
    {
        [EnumMember]
        [ProtoMember(1)]
        Unknown,
        [EnumMember]
        [ProtoMember(1)]
        Thunderstorms,
        [EnumMember]
        [ProtoMember(1)]
        Rain,
        [EnumMember]
        [ProtoMember(1)]
        Snow,
        [EnumMember]
        [ProtoMember(1)]
        Hail,
        [EnumMember]
        [ProtoMember(1)]
        Fog
    }

    [DataContract]
    [ProtoContract]
    public enum PrecipitationDescriptor
    {
        [ProtoEnum]
        [EnumMember]
        Unknown,
        [ProtoEnum]
        [EnumMember]
        Shallow,
        [ProtoEnum]
        [EnumMember]
        Partial,
        [ProtoEnum]
        [EnumMember]
        Patches,
        [ProtoEnum]
        [EnumMember]
        Drifting,
        [ProtoEnum]
        [EnumMember]
        Blowing,
        [ProtoEnum]
        [EnumMember]
        Showers,
        [ProtoEnum]
        [EnumMember]
        Thunderstorm,
        [ProtoEnum]
        [EnumMember]
        Freezing
    }

    /// <summary>
    /// The values are separate bits (1, 2, 4, 8), so selections combine; for example, Ground |
    /// Airborne is 3.
    /// </summary>
    [Flags]
    public enum MessageVisibilitySelection
    {
        Ground = 1 << 0,
        Airborne = 1 << 1,
        Hidden = 1 << 2,
        Private = 1 << 3
    }

    public enum ReminderType
    {
        Time,
        Location,
        TimeOrLocation
    }

    [ProtoContract]
    public enum SpeedRequest
    {
        [ProtoEnum]
        MaintainPresentSpeed,
        [ProtoEnum]
        MaintainSlowestPracticalSpeed,
        [ProtoEnum]
        MaintainSpeed,
        [ProtoEnum]
        MaintainBestForwardSpeed
    }

    /// <summary>
    /// Inside this namespace the name resolves to this enum rather than System.PlatformID.
    /// default(PlatformID) is iOS (0), and Unknown is 4.
    /// </summary>
    [DataContract]
    public enum PlatformID
    {
		[EnumMember]
		iOS,
		
        [EnumMember]
        WindowsPhone,
        
        [EnumMember]
        Android,
        
        [EnumMember]
        Windows,

        [EnumMember]
        Unknown
    }

    public enum PatternStage
    {
        Unknown,
        RightDownwind,
        LeftDownwind,
        RightBase,
        LeftBase,
        Final,
        RightCrosswind,
        LeftCrosswind
    }

    /// <summary>
    /// The numbers differ from PatternStage because this enum has no Unknown member: Final is 4
    /// here and 5 there, so a cast by number between the two does not keep the stage.
    /// </summary>
    public enum PatternEntryStage
    {
        RightDownwind,
        LeftDownwind,
        RightBase,
        LeftBase,
        Final
    }

    public enum PatternHand
    {
        Right,
        Left,
        None
    }

    /// <summary>
    /// The values are set explicitly and leave gaps (such as 4 to 9 and 15 to 40), so each name
    /// keeps its number whatever the declaration order.
    /// </summary>
    public enum UserRoles
    {
        Admin = 1,
        Moderator = 2,
        Staff = 3,
        TrustLevel0 = 10,
        TrustLevel1 = 11,
        TrustLevel2 = 12,
        TrustLevel3 = 13,
        TrustLevel4 = 14,
        Beta = 41,
        Alpha = 43,
        Support = 46,
        RenleLixWomen = 47,
        AirportEditing = 48,
        IFVARB = 49,
        Trainers = 50,
        Appeals = 52,
        ThirdPartyDevelopers = 53,
        Staging = 54,
        Recruiters = 55,
        Testers = 56,
        Supervisors = 57,
        Safeguarding = 58,
        WebStaging = 62,
        OpenBeta = 63,
        IFATC = 64,
        RestrictedAccess = 65
    }
}
