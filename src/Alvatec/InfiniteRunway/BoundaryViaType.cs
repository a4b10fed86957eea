namespace Alvatec.InfiniteRunway
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines how we should render the boundary from this boundary via to the next boundary via; grat circle, rhumb line, circle, arc, etc
    /// </summary>
    [ProtoContract]
    [DataContract]
    public enum BoundaryViaType
    {
        /// <summary>
        /// Circle, not Unspecified, is zero and therefore the default. The order of the two
        /// attributes on a member has no effect.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Circle,
        [ProtoEnum]
        [EnumMember]
        GreatCircle,
        [ProtoEnum]
        [EnumMember]
        RhumbLine,
        [ProtoEnum]
        [EnumMember]
        CounterClockwiseArc,
        [EnumMember]
        [ProtoEnum]
        ClockwiseArc,
        [EnumMember]
        [ProtoEnum]
        Unspecified
    }
}
