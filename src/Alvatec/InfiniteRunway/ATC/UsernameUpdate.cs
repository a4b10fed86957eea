using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// New user names from the server; Entities and Usernames are paired by index.
    /// </summary>
    [DataContract, ProtoContract]
    public class UsernameUpdate : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public Guid[] Entities { get; set; }

        [DataMember, ProtoMember(2)]
        public string[] Usernames { get; set; }
    }
}
