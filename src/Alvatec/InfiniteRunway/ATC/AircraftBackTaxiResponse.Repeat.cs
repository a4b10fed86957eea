using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Response sent by Tower to instruct an aircraft to back taxi
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class AircraftBackTaxiResponse : ATCMessage
    {
        /// <summary>
        /// Tower's back-taxi instruction, treated as an acknowledgement message.
        /// </summary>
        public AircraftBackTaxiResponse() : base()
        {

        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }
    }
}
