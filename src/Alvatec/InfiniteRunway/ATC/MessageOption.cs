/*
 * Describes one selectable entry in a message's option tree: code, label, group and the text used
 * for speech. Only some members are serialized. Children, which MessageBase walks to print the
 * tree, is left out of both formats.
 */
using System.Collections.Generic;
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [ProtoContract()]
    public class MessageOption : ISynthesizable
    {
        private string _code;
        private string _label;
        private int _messageGroup;
        private List<MessageOption> _children;
        private string synthetizableString;
        private string _fullString;
        private object _tag;
        private bool _enabled;
        private string _shortcut;

        [DataMember]
        [ProtoMember(1)]
        public string Code
        {
            set { _code = value; }
        }
        /// <summary>
        /// Protobuf field 2 is skipped; this contract uses numbers 1, 3, 4, 5 and 6.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string Label
        {
            set
            {
                _label = value;
            }
        }
        [DataMember]
        [ProtoMember(4)]
        public int MessageGroup
        {
            set { _messageGroup = value; }
        }

        /// <summary>
        /// Ignored by both serializers, so the option hierarchy is not carried with a serialized
        /// option.
        /// </summary>
        [IgnoreDataMember]
        [ProtoIgnore]
        public List<MessageOption> Children
        {
            get { return _children; }
            set { _children = value; }
        }

        /// <summary>
        /// Options start enabled until Enabled is set to false.
        /// </summary>
        public MessageOption()
        {
            _enabled = true;
        }

        [DataMember]
        [ProtoMember(5)]
        public string SynthetizableString
        {
            get { return synthetizableString; }
            set { synthetizableString = value; }
        }
        /// <summary>
        /// Has ProtoMember but no DataMember, so only protobuf writes it.
        /// </summary>
        [ProtoMember(6)]
        public string FullString { set { _fullString = value; } }

        /// <summary>
        /// Tag and Enabled are marked ProtoIgnore and have no DataMember, so neither format carries
        /// them.
        /// </summary>
        [ProtoIgnore]
        public object Tag
        {
            set { _tag = value; }
        }

        [ProtoIgnore]
        public bool Enabled
        {
            set { _enabled = value; }
        }

        /// <summary>
        /// ShortcutText has no serialization attributes and lives only in memory.
        /// </summary>
        public string ShortcutText
        {
            set { _shortcut = value; }
        }

    }
}
