/*
 * Defines the networked participants of the ATC world: a base entity with identity, location,
 * client and version details, and an ATC subclass that adds a session and an airport. Both are
 * prepared for DataContractSerializer and protobuf-net, with subtype registrations so a base
 * reference can round-trip as its concrete subclass. Incoming messages and reports reach an entity
 * through its On methods, which wrap the payload in event args and raise the matching event.
 * Before passing a message on, the ATC subclass takes the sender's name when that name contains
 * "ATIS".
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [KnownType(typeof(AirplaneEntity))]
    [KnownType(typeof(GroundEntity))]
    [KnownType(typeof(TowerEntity))]
    [KnownType(typeof(ATCEntity))]
    [KnownType(typeof(UnicomEntity))]
    [ProtoContract()]
    [ProtoInclude(100, typeof(AirplaneEntity))]
    [ProtoInclude(300, typeof(ATCEntity))]
    public partial class WorldEntity : ISynthesizable
    {
        /// <summary>
        /// Member tags 1 to 12 share this type's numbering space with the ProtoInclude tags 100 and
        /// 300, so a new member must avoid those numbers as well as the existing ones.
        /// </summary>
        [DataMember(Order = 0)]
        [ProtoMember(1)]
        public Guid ID { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 1)]
        [ProtoMember(2)]
        public Coordinate Location { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 2)]
        [ProtoMember(3)]
        public string Name { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 3)]
        [ProtoMember(4)]
        public ATCEntityType Type { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 4)]
        [ProtoMember(5)]
        public string Username { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 5)]
        [ProtoMember(6)]
        public PlatformID Platform { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 6)]
        [ProtoMember(7)]
        public string DeviceName { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 7)]
        [ProtoMember(8)]
        public Guid SessionID { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 8)]
        [ProtoMember(9)]
        public string AppVersion { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// AppVersionF has neither DataMember nor ProtoMember, so neither serializer fills it; it
        /// stays null unless code assigns it.
        /// </summary>
        public Version AppVersionF { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 9)]
        [ProtoMember(10)]
        public string ProtocolVersion { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        public string FullName { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

        public string ShortName { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get; }

        [DataMember(Order = 10)]
        [ProtoMember(11)]
        public string FullSynthetizableName { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// DataMember Order jumps from 10 to 12. DataContractSerializer only uses Order to sort
        /// elements, so the gap is harmless, but ProtoMember 12 is a wire tag and must stay fixed.
        /// </summary>
        [DataMember(Order = 12)]
        [ProtoMember(12)]
        public string AccessToken { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// IsAdmin and IsModerator carry DataMember only and get no protobuf-net wire tag.
        /// </summary>
        [DataMember(Order = 13)]
        public bool IsAdmin { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [DataMember(Order = 14)]
        public bool IsModerator { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Roles and LastReceivedMessage are excluded from both serializers, so they hold local
        /// runtime state that a round trip does not carry.
        /// </summary>
        [IgnoreDataMember]
        [ProtoIgnore]
        public List<UserRoles> Roles { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        [IgnoreDataMember]
        [ProtoIgnore]
        public MessageBase LastReceivedMessage { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// LastPosition is ignored by DataContractSerializer and has no ProtoMember tag either.
        /// </summary>
        [IgnoreDataMember]
        public PositionReport LastPosition { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// Each event starts with a no-op handler, so raising it works with zero subscribers; the
        /// ?. at each raise is an extra guard.
        /// </summary>
        public event EventHandler<ATCMessageReceivedEventArgs> MessageReceived = (e, p) => { };

        public event EventHandler<ATCMessageSentEventArgs> MessageSent = (e, p) => { };

        public event EventHandler<PositionReportEventArgs> PositionReportReceived = (e, p) => { };

        public event EventHandler<PositionReportListEventArgs> PositionReportListReceived = (e, p) => { };

        public event EventHandler<ActiveATCListEventArgs> ActiveATCListReceived = (e, p) => { };

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public WorldEntity()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public virtual void OnReceiveMessage(MessageBase message)
        {
            MessageReceived?.Invoke(this, new ATCMessageReceivedEventArgs { Message = message });
        }

        /// <summary>
        /// Handlers run before Emitter is assigned, so during MessageSent they see the
        /// message's previous Emitter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public virtual void OnSendMessage(MessageBase message)
        {
            // A null message reaches the handlers as a null Message, and the assignment on the
            // next line then throws.
            MessageSent?.Invoke(this, new ATCMessageSentEventArgs { Message = message });
            message.Emitter = this;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal void OnPositionReportListReceived(PositionReportList positionReports)
        {
            // A null positionReports throws here, before any handler runs.
            PositionReportListReceived?.Invoke(this, new PositionReportListEventArgs { Reports = positionReports.Reports });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal void OnPositionReportReceived(PositionReport positionReport)
        {
            PositionReportReceived?.Invoke(this, new PositionReportEventArgs { Report = positionReport });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal void OnActiveATCListReceived(ActiveATCList2 atcList)
        {
            ActiveATCListReceived?.Invoke(this, new ActiveATCListEventArgs { List = atcList });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void SendMessage(MessageBase message)
        {

        }

        /// <summary>
        /// The messages this entity offers to the receiver; a plain entity offers none.
        /// </summary>
        public virtual MessageBase[] GetCurrentMessages(WorldEntity receiver)
        {
            // Returns a new empty array rather than null, so callers can enumerate the result
            // without a null check.
            return new MessageBase[0];
        }

        public string ToString(bool synthesizable)
        {
            // With synthesizable true and FullSynthetizableName "XYZ Tower", the result is "XYZ
            // Tower". If that name is null or "", or synthesizable is false, Name is returned
            // instead.
            return synthesizable && !string.IsNullOrEmpty(FullSynthetizableName) ? FullSynthetizableName : Name;
        }
    }

    /// <summary>
    /// These include tags live in ATCEntity's own numbering space, so 300 for GroundEntity does not
    /// clash with 300 for ATCEntity on WorldEntity. They must avoid ATCEntity's member tag 1.
    /// </summary>
    [ProtoContract()]
    [ProtoInclude(200, typeof(TowerEntity))]
    [ProtoInclude(300, typeof(GroundEntity))]
    [ProtoInclude(400, typeof(UnicomEntity))]
    [ProtoInclude(500, typeof(DepartureEntity))]
    [ProtoInclude(600, typeof(ApproachEntity))]
    [ProtoInclude(700, typeof(ATISEntity))]
    [ProtoInclude(800, typeof(CenterEntity))]
    public class ATCEntity : WorldEntity
    {
        /// <summary>
        /// Tag 1 here does not collide with WorldEntity.ID's tag 1, because protobuf-net writes a
        /// subtype's fields in a separate nested message.
        /// </summary>
        [ProtoMember(1)]
        public Guid ATCSessionID { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// AirportDefinition has no ProtoMember, so protobuf-net does not write it, and a
        /// deserialized entity starts with it null.
        /// </summary>
        public ATCAirportDefinition AirportDefinition { get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public ATCEntity()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnReceiveMessage(MessageBase message)
        {
            // The ?. chain makes a null Emitter or a null Name compare as not true, so nothing
            // changes. Contains is case-sensitive: an emitter named "XYZ ATIS" renames this entity
            // to "XYZ ATIS", but "xyz atis" does not.
            if (message.Emitter?.Name?.Contains("ATIS") == true)
                Name = message.Emitter.Name;

            // The rename happens before the base call, so MessageReceived handlers already see the
            // updated Name.
            base.OnReceiveMessage(message);
        }
    }
}
