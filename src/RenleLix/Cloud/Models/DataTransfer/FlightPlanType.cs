/*
 * Two enums serialized by number. ATCProcedureType takes 0 to 3 implicitly, with Unknown pinned to
 * 5, so no member has 4. FlightPlanType is VFR = 0 and IFR = 1, and is marked for protobuf only.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace RenleLix.Cloud.Models.DataTransfer
{
    [ProtoContract]
    [DataContract]
    public enum ATCProcedureType
    {
        [EnumMember]
        [ProtoEnum]
        SID,
        [EnumMember]
        [ProtoEnum]
        STAR,
        [EnumMember]
        [ProtoEnum]
        Approach,
        [EnumMember]
        [ProtoEnum]
        Track,
        [EnumMember]
        [ProtoEnum]
        Unknown=5,
    }

    [ProtoContract]
    public enum FlightPlanType
	{
        [ProtoEnum]
        VFR,
        [ProtoEnum]
        IFR,
    }
}
