/*
 * Tower-entity message, serialised through DataContract and protobuf-net, whose SetState prunes
 * the options by whether the raw text mentions LUAW. Text containing LUAW loses its
 * REQUEST_NORMAL_TO options, and any other text loses its REQUEST_LUAW options. The pruning
 * happens before base.SetState, so the base state logic sees the reduced list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;


namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract()]
    public class AircraftTakeOffRequest : ATCMessage
    {
        public AircraftTakeOffRequest() : base()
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
        }

        public override void SetState()
        {
            if (RawText.Contains("LUAW"))
            {
                // The ToArray snapshot keeps the removal loop from enumerating the list it
                // changes.
                MessageOption[] options = MessageOptions.Where(m => m.Id == MessageOptionId.REQUEST_NORMAL_TO).ToArray();

                foreach (MessageOption m in options)
                {
                    MessageOptions.Remove(m);
                }
            }
            else
            {
                MessageOption[] options = MessageOptions.Where(m => m.Id == MessageOptionId.REQUEST_LUAW).ToArray();

                foreach (MessageOption m in options)
                {
                    MessageOptions.Remove(m);
                }
            }

            base.SetState();
        }
    }
}
