/*
 * Lets an airborne pilot announce a go-around to the tower. It offers no options, so the text is
 * just "Going around" followed by the callsign, and Visibility limits it to airborne aircraft.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftGoAroundRequest : ATCMessage
    {
        public AircraftGoAroundRequest()
        {
            Label = "Announce Go Around";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override string ToString(bool synthesizable)
        {

            return $"Going around, {Emitter.ToString(synthesizable)}";
        }

        
    }
}
