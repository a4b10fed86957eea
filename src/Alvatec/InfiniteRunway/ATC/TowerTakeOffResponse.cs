/*
 * Tower-entity message for protobuf-net with Public visibility that reshapes its reply options
 * from the raw text after the base builds them. LUAW is tested first, so text mentioning LUAW
 * loses REQUEST_NORMAL_TO even if it also says CLEARED or TAKEOFF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ProtoBuf;


namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Response from Tower to Pilot on acceptance of departure or LUAW
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class TowerTakeOffResponse : ATCMessage
    {
        public TowerTakeOffResponse() : base()
        {

        }

        public override MessageVisibilitySelection Visibility
        {
            get
            {
                return MessageVisibilitySelection.Public;
            }
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();

            if (RawText.Contains("LUAW"))
            {
                MessageOption[] options = MessageOptions.Where(m => m.Id == MessageOptionId.REQUEST_NORMAL_TO).ToArray();

                foreach (MessageOption m in options)
                {
                    MessageOptions.Remove(m);
                }
            }
            else if (RawText.Contains("CLEARED") || RawText.Contains("TAKEOFF"))
            {
                // Reached for text with CLEARED or TAKEOFF but no LUAW, such as "CLEARED FOR
                // TAKEOFF", which loses every REQUEST_LUAW option.
                MessageOption[] options = MessageOptions.Where(m => m.Id == MessageOptionId.REQUEST_LUAW).ToArray();

                foreach (MessageOption m in options)
                {
                    MessageOptions.Remove(m);
                }
            }
            else
            {
                // Any other text replaces the whole list with a single ROGER option.
                MessageOptions.Clear();

                MessageOptions.Add(new MessageOption(MessageOptionId.ROGER, "ROGER", "ROGER", "RG"));
            }
        }
    }
}
