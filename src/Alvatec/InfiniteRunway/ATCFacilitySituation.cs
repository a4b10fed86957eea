/*
 * A protobuf contract whose member 200 is a facility's frequency ID.
 */
using System;
using System.IO.Compression;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public class ATCFacilitySituation
    {
        [ProtoMember(200)]
        public Guid FrequencyID { set { ; } }
    }
}
