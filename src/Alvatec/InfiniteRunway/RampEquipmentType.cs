namespace Alvatec.InfiniteRunway
{
    using ProtoBuf;

    /// <summary>
    /// The types of aircraft that use the ramp
    /// </summary>
    [ProtoContract]
    public enum RampEquipmentType : byte
    {
        /// <summary>
        /// All (0x3F) is the OR of the six single-bit kinds. Test membership with a mask.
        /// </summary>
        [ProtoEnum]
        None = 0x0,
        [ProtoEnum]
        Heavy = 0x1,
        [ProtoEnum]
        Jets = 0x2,
        [ProtoEnum]
        Turboprops = 0x4,
        [ProtoEnum]
        Props = 0x8,
        [ProtoEnum]
        Helos = 0x10,
        [ProtoEnum]
        Fighters = 0x20,
        [ProtoEnum]
        All = 0x3F
    }
}
