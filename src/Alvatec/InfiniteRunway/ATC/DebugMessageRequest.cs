/*
 * Offers tower, approach, center and departure controllers a single fixed debug or admin notice,
 * rendered as addressed to the receiver.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Received debug message request
    /// </summary>
    [MessageMetadata(new ATCEntityType[] {
        ATCEntityType.Tower,
        ATCEntityType.Approach,
        ATCEntityType.Center,
        ATCEntityType.Departure
    })]
    public class DebugMessageRequest : ATCMessage
    {
        #region Constructors

        public DebugMessageRequest()
        {
            // Message label
            this.Label = "Debug/Admin";
        }

        #endregion

        #region Methods

        public override void UpdateMessageOptions()
        {
            this.MessageOptions.Add(new MessageOption()
            {
                Label = "I'm testing something, please stay clear of this airspace",
            });
        }

        public override string ToString(bool synth)
        {
            var option = SelectedOptions[0];
            // Requires at least one selected option; the result is '<receiver>, <option text>'.
            return string.Format("{0}, {1}", Receiver.ToString(synth), SelectedOptions[0].ToString(synth));
        }

        #endregion
    }
}
