/*
 * Protobuf contract for one procedure entry; tags 1 to 4 fix the wire layout, and the runway is
 * linked by identifier string, not by object.
 */
using System;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// A procedure and the runway it references.
    /// </summary>
    [ProtoContract]
    public class ATCProcedureDefinition
    {
        [ProtoMember(1)]
        public ATCProcedureType Type { get; set; }
        [ProtoMember(2)]
        public string Identifier { get; set; }
        [ProtoMember(3)]
        public string RunwayIdentifier { get; set; }
        [ProtoMember(4)]
        public int Index { get; set; }
    }
}
