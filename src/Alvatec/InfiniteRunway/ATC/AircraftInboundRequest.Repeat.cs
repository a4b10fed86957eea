/*
 * Tower-entity inbound message that carries the aircraft's distance-to-airport label and an ATIS
 * string as protobuf fields 1 and 2. When we send it, Sending fills the position from the first
 * Approach radar controller in AIManager. UpdateMessageOptions then drops READY_FOR_DEPARTURE
 * options unless that label equals DistanceToAirport.Departure. SetState checks received messages
 * whose position still equals DistanceToAirport.Undefined before it runs the base state logic.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract()]
    [ProtoContract()]
    public class AircraftInboundRequest : ATCMessage
    {
        /// <summary>
        /// Written only through the AirplanePosition setter and compared with DistanceToAirport
        /// constants.
        /// </summary>
        private string airplanePosition;
        private string atisInformation;

        /// <summary>
        /// Integer request codes; none of the constants in this class uses 4.
        /// </summary>
        public const int NoRequest = 0;
        public const int SpecialRunwayRequest = 5;
        public const int ILS = 1;
        public const int GPS = 2;
        public const int Visual = 3;

        public AircraftInboundRequest() : base()
        {

        }

        [ProtoMember(1)]
        public string AirplanePosition { set { airplanePosition = value; } }

        [ProtoMember(2)]
        public string ATISInformation { set { atisInformation = value; } }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();

            // Any position other than Departure removes every READY_FOR_DEPARTURE option.
            if (airplanePosition != DistanceToAirport.Departure)
            {
                // Matches are copied with ToArray so the removal loop does not enumerate
                // MessageOptions while changing it.
                MessageOption[] options = MessageOptions.Where(m => m.Id == MessageOptionId.READY_FOR_DEPARTURE).ToArray();

                foreach (MessageOption m in options)
                {
                    MessageOptions.Remove(m);
                }
            }
        }

        public override void SetState()
        {
            if (!IsFromUs)
            {
                if (airplanePosition == DistanceToAirport.Undefined)
                {
                    UpdatePosition();
                }
            }

            base.SetState();
        }

        public override void Sending()
        {
            // The base Sending runs first, and the position is filled afterwards.
            base.Sending();

            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (IsFromUs)
            {
                // Takes the first controller whose EntityType is Approach and casts it to
                // ATCApproach; if there is none, the position stays as it was.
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
