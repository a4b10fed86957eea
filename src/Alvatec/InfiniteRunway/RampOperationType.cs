namespace Alvatec.InfiniteRunway
{
    using ProtoBuf;

    /// <summary>
    /// The type of operations for which a ramp is used
    /// </summary>
    [ProtoContract]
    public enum RampOperationType
    {
        /// <summary>
        /// Compare with ==, not bit tests, because Cargo is 0x3 and sets both lower bits.
        /// </summary>
        [ProtoEnum]
        None = 0x0,
        [ProtoEnum]
        General_Aviation = 0x1,
        [ProtoEnum]
        Airline = 0x2,
        [ProtoEnum]
        Cargo = 0x3,
        [ProtoEnum]
        Military = 0x4,
        /// <summary>The scenery editor's name for a new start location's operations: none set yet.</summary>
        [ProtoEnum]
        PilotReportBlastPushback = None
    }
}
