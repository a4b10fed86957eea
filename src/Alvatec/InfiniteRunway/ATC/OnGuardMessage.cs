/*
 * Builds a direct message on guard that asks a pilot to use a controller's frequency.
 * UpdateMessageOptions looks up the frequency entity's definition and picks a prefix from its
 * facility type. It builds each option as a display string with the frequency as digits and a
 * synthesizable string with the frequency converted for speech. ToString then addresses the first
 * selected option to the receiver.
 */
using System;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { 
        ATCEntityType.Approach,
        ATCEntityType.Ground,
        ATCEntityType.Center,
        ATCEntityType.Tower,
        ATCEntityType.Departure
    })]
    [ProtoContract]
    public class OnGuardMessage : ATCMessage
    {
        /// <summary>
        /// Gets or sets the Message
        /// </summary>
        [ProtoMember(1)]
        public string Message { get; set; }

        public OnGuardMessage()
        {
            // Message label
            this.Label = "Send On Guard message";

            // Send as direct message
            this.DirectMessage = true;
        }

        /// <summary>
        /// Updates the message options
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // Get frequency definition
            ATCFrequencyDefinition freqDef = ATCAviationDataManager.AviationDataManger.GetFrequencyDefinition(this.FrequencyEntity.ID);

            // The prefix ends in a comma and space and is placed before each phrase. Ground says
            // airport, every other listed type says airspace, and any unlisted type leaves the
            // prefix empty.
            string activeAirspace = string.Empty;
            if (this.FrequencyEntity.Type == ATCEntityType.Approach)
                activeAirspace = "you're in an active airspace, ";
            if (this.FrequencyEntity.Type == ATCEntityType.Departure)
                activeAirspace = "you're in an active airspace, ";
            if (this.FrequencyEntity.Type == ATCEntityType.Center)
                activeAirspace = "you're in an active airspace, ";
            else if (this.FrequencyEntity.Type == ATCEntityType.Ground)
                activeAirspace = "you're on an active airport, ";
            else if (this.FrequencyEntity.Type == ATCEntityType.Tower)
                activeAirspace = "you're in an active airspace, ";

            // The stored integer frequency is divided by 100 and shown with two decimals, so 12345
            // gives 123.45 and 11800 gives 118.00. The synthesizable variant formats the same way
            // and then converts that text for speech.
            this.MessageOptions.Add(new MessageOption()
            {
                Label = "Send Request to Contact",
                FullString = string.Format("{0} please contact {1} on {2:#0.00}", activeAirspace, ATCUtilities.CleanupFrequencyName(freqDef), freqDef.IntegerFrequency / 100f),
                SynthetizableString = string.Format("{0} please contact {1} on {2:#0.00}", activeAirspace, ATCUtilities.CleanupFrequencyName(freqDef), ATCUtilities.SynthesizeFrequency(string.Format("{0:#0.00}", freqDef.IntegerFrequency / 100f)))
            });

            // The services advisory is offered only for approach, departure and center; ground and
            // tower get just the contact and return options.
            if (this.FrequencyEntity.Type == ATCEntityType.Approach || this.FrequencyEntity.Type == ATCEntityType.Departure || this.FrequencyEntity.Type == ATCEntityType.Center)
            {
                this.MessageOptions.Add(new MessageOption()
                {
                    Label = "Send Services Advisory",
                    FullString = string.Format("{0} be advised that {1} is available on {2:#0.00}", activeAirspace, ATCUtilities.CleanupFrequencyName(freqDef), freqDef.IntegerFrequency / 100f),
                    SynthetizableString = string.Format("{0} be advised that {1} is available on {2:#0.00}", activeAirspace, ATCUtilities.CleanupFrequencyName(freqDef), ATCUtilities.SynthesizeFrequency(string.Format("{0:#0.00}", freqDef.IntegerFrequency / 100f)))
                });
            }
            
            this.MessageOptions.Add(new MessageOption()
            {
                Label = "Request return to frequency",
                FullString = string.Format("{0} please switch back to {1} on {2:#0.00}, thank you", activeAirspace, ATCUtilities.CleanupFrequencyName(freqDef), freqDef.IntegerFrequency / 100f),
                SynthetizableString = string.Format("{0} please switch back to {1} on {2:#0.00}, thank you", activeAirspace, ATCUtilities.CleanupFrequencyName(freqDef), ATCUtilities.SynthesizeFrequency(string.Format("{0:#0.00}", freqDef.IntegerFrequency / 100f)))
            });

            base.UpdateMessageOptions();
        }


        /// <summary>
        /// Occurs when sending starts
        /// </summary>
        public override void Sending()
        {

            base.Sending();
        }

        public override string ToString(bool synthesizable)
        {
            // Requires a selected option; reads '<receiver>, <option text>'.
            return string.Format("{0}, {1}", Receiver.ToString(synthesizable), SelectedOptions[0].ToString(synthesizable));
        }

    }
}
