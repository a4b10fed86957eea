/*
 * Tower-entity message that rewrites its options from the raw text after the base has built them.
 * This happens only when the text contains a comma and one of the characters ?, . or !. Only
 * INFORM_LATE options are kept, and their FROM CARDINAL placeholder is filled with a matched
 * cardinal or with a number taken from the text.
 */
using System;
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
    public class AircraftRunwayChangeRequest : ATCMessage
    {
        public AircraftRunwayChangeRequest() : base()
        {
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();

            // Checked in this order; only the first character found in RawText is handled, because
            // that branch always returns.
            string specialCodes = "?.!";

            /* Only remove if comma separated */
            if (RawText.Contains(","))
            {
                /* Go through possible responses and remove any special codes */
            foreach (char special in specialCodes)
            {
                if (RawText.Contains(special.ToString()))
                {
                    // Only this one character is removed, so any other special character stays in
                    // newText.
                    string newText = RawText.Replace(special.ToString(), "");

                    MessageOption[] forRemoval = MessageOptions.Where(m => m.Id != MessageOptionId.INFORM_LATE).ToArray();

                    foreach (MessageOption m in forRemoval)
                    {
                        MessageOptions.Remove(m);
                    }

                    // The first entry of SpeechUtility.Cardinals found in newText is uppercased
                    // and replaces the placeholder in every remaining option.
                    foreach (string card in SpeechUtility.Cardinals)
                    {
                        if (newText.Contains(card))
                        {
                            foreach (MessageOption m in MessageOptions)
                            {
                                m.RequestText = m.RequestText.Replace("FROM CARDINAL", card.ToUpper());
                            }

                            return;
                        }
                    }

                    // Spaces and commas are stripped for the replacement text, and the parse below
                    // tests that stripped text.
                    string convertedText = newText.Replace(" ", "").Replace(",", "");
                    
                    int newNum;

                    // Example: RawText "2, 7?" with no cardinal match gives newText "2, 7" and
                    // convertedText "27", which parses, so FROM CARDINAL becomes 27. Empty or
                    // non-numeric text, or a value outside Int32, fails the parse and leaves the
                    // placeholder as it is.
                    if (Int32.TryParse(convertedText, out newNum))
                    {
                        foreach (MessageOption m in MessageOptions)
                        {
                            m.RequestText = m.RequestText.Replace("FROM CARDINAL", convertedText);
                            return;
                        }
                    }

                    return;
                }
            }
            }
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }
    }
}
