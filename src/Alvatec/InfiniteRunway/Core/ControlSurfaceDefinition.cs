using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// One movable surface of an aircraft: what it does and how far it moves. Angles are in
    /// degrees; RangePercent scales the command before it reaches the surface.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ControlSurfaceDefinition
    {
        [DataMember]
        [ProtoMember(1)]
        public ControlSurfaceType ControlSurfaceType { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public float MinAngle { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public float MaxAngle { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public float MaxDeflection { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public float RangePercent { get; set; } = 1f;
    }
}
