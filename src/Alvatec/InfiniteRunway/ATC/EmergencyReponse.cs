/*
 * Builds a controller's answer to a pilot's emergency declaration. The options depend on the
 * second entry of ParentMessageOptions: code "1" yields three delay or diversion answers, and code
 * "2" yields two emergency fuel answers. Any other case adds none before the base update runs.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Respond to emergency
    /// </summary>
    [MessageMetadata(new ATCEntityType[] {
        ATCEntityType.Ground,
        ATCEntityType.Tower,
        ATCEntityType.Center,
        ATCEntityType.Approach,
        ATCEntityType.Departure
    })]
    [ProtoContract]
    public class EmergencyReponse : ATCMessage
    {
        #region Constructors

        public EmergencyReponse()
        {
            // Message label
            this.Label = "Respond to Emergency";

            // Related messages
            this.ParentMessages.Add(typeof(AircraftEmercencyRequest));
        }

        #endregion

        #region Methods

        public override void UpdateMessageOptions()
        {
            // Index 1 is read, so at least two parent options are needed; with one or none, this
            // branch is skipped.
            if (ParentMessageOptions != null && ParentMessageOptions.Count > 1)
            {
                // Update based on request
                if (ParentMessageOptions[1].Code == "1")
                {
                    List<MessageOption> options = new List<MessageOption>()
                    {
                        new MessageOption() { Label = "Expect Delay", FullString = "expect delay" },
                        new MessageOption() { Label = "Recommend Divert.", FullString = "expect delays, please divert to nearest practical airport" },
                        new MessageOption() { Label = "Expect No Delay", FullString = "expect no undue delay" },
                    };

                    this.MessageOptions.AddRange(options);
                }
                else if (ParentMessageOptions[1].Code == "2")
                {
                    this.MessageOptions.Add(new MessageOption() { Label = "Copy Emergency Fuel", FullString = "copy emergency fuel" });
                    this.MessageOptions.Add(new MessageOption() { Label = "Recommend Diversion", FullString = "copy emergency, please divert to nearest practical airport" });
                }
            }

            base.UpdateMessageOptions();
        }

        public override string ToString(bool synth)
        {
            // Requires a selected option; reads '<receiver>, <option text>'.
            return string.Format("{0}, {1}", Receiver.ToString(synth), SelectedOptions[0].ToString(synth));
        }

        #endregion
    }
}
