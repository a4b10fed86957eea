/*
 * Classifies a waypoint with one of 31 values, numbered 0 to 30 in order. It serves both
 * protobuf-net, which stores the number, and DataContract, which stores the member name, so
 * reordering and renaming both change how stored data reads back. It is not a flags enum, so each
 * waypoint carries a single classification.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.Framework.AviationData
{
    [ProtoContract]
    [DataContract]
    public enum WaypointDescription
    {
        /// <summary>
        /// Undefined is 0, the value of any field never assigned, so an unclassified waypoint reads
        /// as Undefined.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Undefined,
        [ProtoEnum]
        [EnumMember]
        AirportAsWaypoint,
        [ProtoEnum]
        [EnumMember]
        EssentialWaypoint,
        [ProtoEnum]
        [EnumMember]
        OffAirwayWaypoint,
        [ProtoEnum]
        [EnumMember]
        RunwayOrHelipadAsWaypoint,
        [ProtoEnum]
        [EnumMember]
        HeliportasWaypoint,
        [ProtoEnum]
        [EnumMember]
        NDBNavaidasWaypoint,
        [ProtoEnum]
        [EnumMember]
        PhantomWaypoint,
        [ProtoEnum]
        [EnumMember]
        NonEssentialWaypoint,
        [ProtoEnum]
        [EnumMember]
        TransitionEssentialWaypoint,
        [ProtoEnum]
        [EnumMember]
        VHFNavaidAsWaypoint,
        [ProtoEnum]
        [EnumMember]
        FlyoverWaypointEndofSIDSTARRouteTypeAPCHTransitionorFinalApproach,
        [ProtoEnum]
        [EnumMember]
        EndofEnrouteAirwayorTerminalProcedureRouteType,
        [ProtoEnum]
        [EnumMember]
        UnchartedAirwayIntersection,
        /// <summary>
        /// FlyOverWaypoint (14) and the longer flyover member above (11) are distinct values, so a
        /// test for one does not match the other.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        FlyOverWaypoint,
        [ProtoEnum]
        [EnumMember]
        UnnamedStepdownFixAfterFinalApproachFix,
        [ProtoEnum]
        [EnumMember]
        UnnamedStepdownFixBeforeFinalApproachFix,
        [ProtoEnum]
        [EnumMember]
        ATCCompulsoryWaypoint,
        [ProtoEnum]
        [EnumMember]
        OceanicGatewayWaypoint,
        [ProtoEnum]
        [EnumMember]
        FirstLegofMissedApproachProcedure,
        [ProtoEnum]
        [EnumMember]
        PathPointFix,
        [ProtoEnum]
        [EnumMember]
        NamedStepdownFix,
        [ProtoEnum]
        [EnumMember]
        InitialApproachFix,
        [ProtoEnum]
        [EnumMember]
        IntermediateApproachFix,
        /// <summary>
        /// InitialApproachFix, this member and the next are separate values (22, 24, 25), so a
        /// check for any initial approach fix must test all three.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        InitialApproachFixWithHolding,
        [ProtoEnum]
        [EnumMember]
        InitialApproachFixwithFinalApproachCourseFix,
        [ProtoEnum]
        [EnumMember]
        FinalEndPointFix,
        [ProtoEnum]
        [EnumMember]
        PublishedFinalApproachFixOrDatabaseFinalApproachFix,
        [ProtoEnum]
        [EnumMember]
        HoldingFix,
        [ProtoEnum]
        [EnumMember]
        FinalApproachCourseFix,
        [ProtoEnum]
        [EnumMember]
        PublishedMissedApproachPointFix
    }
}
