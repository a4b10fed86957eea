using ProtoBuf;
using Alvatec.RenleLix;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Response sent by Tower to aircraft after request for LUAW
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class AircraftLineUpAndWaitResponse : ATCMessage
    {
        /// <summary>
        /// Line-up-and-wait reply, counted as an acknowledgement.
        /// </summary>
        public AircraftLineUpAndWaitResponse():base()
        {

        }

        public override bool IsAcknowledge
        {
            get { return true; }
        }
    }
}
