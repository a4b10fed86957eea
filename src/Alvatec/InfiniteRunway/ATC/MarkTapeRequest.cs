/*
 * Lets any facility, including an aircraft, add a replay bookmark after a single confirmation
 * option.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Mark tape request
    /// </summary>
    [MessageMetadata(new ATCEntityType[] {
        ATCEntityType.Approach,
        ATCEntityType.Center,
        ATCEntityType.Departure,
        ATCEntityType.Ground,
        ATCEntityType.Tower,
        ATCEntityType.Aircraft
    })]
    [ProtoContract]
    public class MarkTapeRequest : ATCMessage
    {
        #region Constructors
        
        public MarkTapeRequest()
        {
            // Message label
            this.Label = "Add Replay Bookmark";
        }

        #endregion

        #region Methods

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>()
            {
                new MessageOption() { Label = "Confirm?" }
            };

            this.MessageOptions.AddRange(options);
        }

        public override string ToString(bool synth)
        {
            // Returns an empty string in both modes; this message has no radio phrase of its own.
            return string.Empty;
        }

        #endregion
    }
}
