/*
 * A flap setting, slat and flap angles with full and short names, serializable by DataContract and
 * protobuf.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract, ProtoBuf.ProtoContract]
    public class FlapsConfiguration
    {
        /// <summary>
        /// Protobuf reads members by these field numbers.
        /// </summary>
        [DataMember, ProtoBuf.ProtoMember(1)]
        public float SlatsAngle { get; set; }
        [DataMember, ProtoBuf.ProtoMember(2)]
        public float FlapsAngle { get; set; }
        [DataMember, ProtoBuf.ProtoMember(3)]
        public string Name { get; set; }
        [DataMember, ProtoBuf.ProtoMember(4)]
        public string ShortName { get; set; }
    }
}
