/*
 * Packet in which one user, identified by Guid, rates another. The type is marked Obsolete, and
 * its getters are private.
 */
using System;
using Lidgren.Network;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [Obsolete]
    [DataContract, ProtoContract]
    public class UserRatingMessage : PacketBase
    {
        [DataMember, ProtoMember(1)]
        public Guid RatedUserID { private get; set; }
        [DataMember, ProtoMember(2)]
        public Guid InitiatorID { private get; set; }
        /// <summary>
        /// Nothing here limits Rating to a range, so any int is serialized as given.
        /// </summary>
        [DataMember, ProtoMember(3)]
        public int Rating { private get; set; }
    }
}
