/*
 * Protobuf contract describing one radio frequency entry; numbers 1 to 5 are wire tags, so
 * changing one breaks reading data written with the old numbering.
 */
using System;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    public class ATCFrequencyDefinition
    {
        [ProtoMember(1)]
        public int IntegerFrequency { get; set; }
        [ProtoMember(2)]
        public ATCEntityType Type { get; set; }
        [ProtoMember(3)]
        public string Name { get; set; }
        [ProtoMember(4)]
        public Guid FrequencyID { get; set; }
        [ProtoMember(5)]
        public string AirportName { get; set; }
    }
}
