/*
 * Time presets valued 0 to 5. DataContract writes the member name and protobuf-net writes the
 * value, so renaming or reordering members breaks stored settings.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public enum TimePreset {
        [EnumMember]
        [ProtoEnum]
        Sunrise,
        [EnumMember]
        [ProtoEnum]
        Noon,
        [EnumMember]
        [ProtoEnum]
        Sunset,
        [EnumMember]
        [ProtoEnum]
        Night,
        [EnumMember]
        [ProtoEnum]
        Custom,
        [EnumMember]
        [ProtoEnum]
        UTC
    }
}
