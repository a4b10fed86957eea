/*
 * Asks an aircraft to switch frequency. Its protobuf-serialized FrequencyDefinition drives both
 * the FACILITY and FREQUENCY named arguments and the reply menu. UpdateMessageOptions offers DENY
 * first, then at most one advisory choice that AddFrequency picks from the frequency's
 * AdvisoryTime. Sending records the sender's entity type after the base step.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center, ATCEntityType.Ground, ATCEntityType.Tower })]
    [ProtoContract()]
    public class ContactOtherFrequencyRequest : ATCMessage
    {

        [ProtoMember(1)]
        public ATCFrequencyDefinition FrequencyDefinition { set; private get; }

        public ContactOtherFrequencyRequest()
            : base()
        {
        }

        public override void UpdateMessageOptions()
        {

            List<MessageOption> options = new List<MessageOption>();

            options.Add(new MessageOption("Unable", "DENY"));

            NamedArguments["FACILITY"] = FrequencyDefinition.Location;
            NamedArguments["FREQUENCY"] = FrequencyDefinition.Frequency.ToString("000.00");

            AddFrequency(options, FrequencyDefinition);

            // Assigned only once the list is complete, and it replaces any earlier options.
            Options = options;

        }

        // Picks the advisory option by bucketing AdvisoryTime in seconds: zero gives TRA, under
        // 300 gives ADVISMT5, under 600 gives ADVISMT10 and under 1200 gives ADVISMT20. For
        // example, 420 s gives ADVISMT10, while 1200 s or more adds nothing.
        private void AddFrequency(List<MessageOption> frequencies, ATCFrequencyDefinition frequency)
        {
            // A null definition adds no advisory choice and leaves the list untouched.
            if (frequency == null)
            {
                return;
            }

            TimeSpan span = frequency.AdvisoryTime;

            if (span.TotalSeconds == 0)
            {
                frequencies.Add(new MessageOption("Ask Traffic", "TRA"));
            }
            else if (span.TotalSeconds < (60 * 5))
            {
                frequencies.Add(new MessageOption("5 Minutes", "ADVISMT5"));
            }
            else if (span.TotalSeconds < (60 * 10))
            {
                frequencies.Add(new MessageOption("10 Minutes", "ADVISMT10"));
            }
            else if (span.TotalSeconds < (60 * 20))
            {
                frequencies.Add(new MessageOption("20 Minutes", "ADVISMT20"));
            }
        }

        public override void Sending()
        {
            base.Sending();

            this.SetOption("CONTACTED.FACILITY.TYPE", this.EntityType.ToString());
        }
    }
}
