using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Message composed by Ground and sent to pilot when Ground has issued movement instructions
    /// </summary>
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Ground)]
    public class GroundTaxiResponse : ATCMessage
    {
        /// <summary>
        /// Issued once Ground has given movement instructions.
        /// </summary>
        public GroundTaxiResponse() : base()
        {

        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }

        /// <summary>
        /// Taxi clearance moves the aircraft's strip into the Ground state after the base update
        /// has run.
        /// </summary>
        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            base.UpdateFlightStrip(flightStrip);

            flightStrip.CurrentState = ATCFlightStrip.FlightState.Ground;
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
