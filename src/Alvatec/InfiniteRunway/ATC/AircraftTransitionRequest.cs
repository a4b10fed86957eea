/*
 * Tower-entity message, serialised through DataContract and protobuf-net, that carries an airplane
 * position as protobuf field 1. When we send it, Sending calls the base first and then sets the
 * position from the first Approach radar controller's distance-to-airport label for the receiving
 * aircraft.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract()]
    [ProtoContract()]
    public class AircraftTransitionRequest : ATCMessage
    {
        private string airplanePosition;

        public AircraftTransitionRequest() : base()
        {

        }

        [ProtoMember(1)]
        public string AirplanePosition { set { airplanePosition = value; } }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }

        public override void Sending()
        {
            base.Sending();

            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (IsFromUs)
            {
                // If no Approach controller exists, the position is left unchanged; a controller
                // that is found is cast directly to ATCApproach.
                ATCApproach approach = (ATCApproach)AIManager.Instance.RadarControllers.FirstOrDefault(r => r.EntityType == ATCEntityType.Approach);

                if (approach != null)
                {
                    AirplanePosition = approach.GetDistanceToAirportFromAircraft(ReceiverAircraft);
                }
            }
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }
    }
}
