/*
 * Acknowledging reply to a frequency change. Setting FrequencyDefinition fills the FREQUENCY and
 * FACILITY named arguments, and Sending runs the base step before it records the sender's entity
 * type as an option.
 */
using ProtoBuf;


namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] {ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure, ATCEntityType.Clearance})]
    [ProtoContract()]
    public class AircraftContactOtherFrequencyResponse : ATCMessage
    {

        public AircraftContactOtherFrequencyResponse()
            : base()
        {
        }

        // Left empty, so no reply options are built and the base option logic does not run.
        public override void UpdateMessageOptions()
        {           
        }

        public override void Sending()
        {
            base.Sending();

            this.SetOption("CONTACTED.FACILITY.TYPE", this.EntityType.ToString());
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }            
        }

        private ATCFrequencyDefinition _FrequencyDefinition;
        // Excluded from protobuf, so this value is not written to the wire; its data reaches the
        // message only through the named arguments set in the setter.
        [ProtoIgnore()]
        public ATCFrequencyDefinition FrequencyDefinition
        {
            set
            {
                _FrequencyDefinition = value;

                // The "000.00" format pads to three integer digits and two decimals, so 121.5
                // becomes "121.50" and 8.3 becomes "008.30"; the decimal separator follows the
                // current culture.
                NamedArguments["FREQUENCY"] = value.Frequency.ToString("000.00");
                NamedArguments["FACILITY"] = value.Location;
            }
        }

    }
}
