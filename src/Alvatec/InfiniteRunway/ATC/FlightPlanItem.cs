/*
 * Describes one flight plan node, which can nest further nodes through Children. It does not
 * derive from PacketBase. Protobuf tags 1 to 8 fix its serialized layout.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract, ProtoContract]
    public class FlightPlanItem
    {
        /// <summary>
        /// Every getter in this class is private, so code outside can assign these values but
        /// cannot read them back.
        /// </summary>
        [DataMember, ProtoMember(1)]
        public int StartIndex { private get; set; }
        [DataMember, ProtoMember(2)]
        public int Length { private get; set; }
        [DataMember, ProtoMember(3)]
        public string Name { private get; set; }
        [DataMember, ProtoMember(4)]
        public ATCProcedureType Type { private get; set; }
        /// <summary>
        /// The element type is this same class, so the serialized data forms a tree.
        /// </summary>
        [DataMember, ProtoMember(5)]
        public FlightPlanItem[] Children { private get; set; }
        [DataMember, ProtoMember(6)]
        public string Identifier { private get; set; }
        [DataMember, ProtoMember(7)]
        public int Altitude { private get; set; }
        [DataMember, ProtoMember(8)]
        public Coordinate Location { private get; set; }
    }
}
