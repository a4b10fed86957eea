/*
 * Base class for every controller position, serialized with protobuf-net so the concrete subclass
 * survives a round trip; it carries the session ID and passes only messages from airplanes on to
 * the inherited receive handling.
 */
using System;
using ProtoBuf;


namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Each ProtoInclude number tags one subclass on the wire; changing a number breaks reading
    /// data written with the old one.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(200, typeof(TowerEntity))]
    [ProtoInclude(300, typeof(GroundEntity))]
    [ProtoInclude(400, typeof(UnicomEntity))]
    [ProtoInclude(500, typeof(DepartureEntity))]
    [ProtoInclude(600, typeof(ApproachEntity))]
    [ProtoInclude(700, typeof(ATISEntity))]
    [ProtoInclude(800, typeof(CenterEntity))]
    public class ATCEntity : WorldEntity
    {
        public ATCEntity()
            : base()
        {
        }

        [ProtoMember(1)]
        public Guid ATCSessionID { get; set; }

        public ATCAirportDefinition AirportDefinition { get; set; }

        public override void OnReceiveMessage(MessageBase message)
        {
            if (!(message.Emitter is AirplaneEntity))
            {
                return;
            }

            base.OnReceiveMessage(message);
        }
    }
}
