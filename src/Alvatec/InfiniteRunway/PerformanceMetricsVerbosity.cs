/*
 * Verbosity levels from Off (0) to Detailed (3). Each value matches its third PropertyName
 * argument. protobuf-net stores the value, while DataContract writes the name.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;
    using ProtoBuf;
    using Alvatec.InfiniteRunway.UI;

    [DataContract]
    [ProtoContract]
    public enum PerformanceMetricsVerbosity {
        [PropertyName("Off", "", 0)]
        [EnumMember]
        [ProtoEnum]
        Off,
        [EnumMember]
        [ProtoEnum]
        [PropertyName("Minimal", "", 1)]
        Minimal,
        [EnumMember]
        [ProtoEnum]
        [PropertyName("Normal", "", 2)]
        Normal,
        [EnumMember]
        [ProtoEnum]
        [PropertyName("Detailed", "", 3)]
        Detailed
    }
}
