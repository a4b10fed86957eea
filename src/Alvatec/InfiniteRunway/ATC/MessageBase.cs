/*
 * Base type for ATC messages that travel as packets and can be turned into synthesized text.
 * Almost all state is set through write-only properties marked for data-contract and protobuf
 * serialization. Assigning an emitter with user data seeds the voice and pitch. The frequency
 * entity decides whether the message shows on tower or ground. Options form trees that can be
 * printed depth-first, and several virtual members are empty hooks or neutral defaults for derived
 * messages to override.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// ATCMessage is carried as protobuf sub-type field 1550, which keeps it clear of the member
    /// numbers 1 to 11 used in this class.
    /// </summary>
    [DataContract]
    [ProtoContract()]
    [ProtoInclude(1550, typeof (ATCMessage))]
    public class MessageBase : PacketBase, ISynthesizable
    {

        private WorldEntity _emitter;
        private WorldEntity _receiver;
        private string _label;
        private List<MessageOption> _messageOptions;
        private List<Type> _parentMessages;
        private List<MessageOption> _parentMessageOptions;
        private List<MessageOption> _selectedOptions;
        private WorldEntity _frequencyEntity;
        private Dictionary<int, string> _state;
        private bool _directMessage;
        private string _voice;
        private int _voicePitch;
        private MessageBase _parent;


        [DataMember]
        [ProtoMember(1)]
        public WorldEntity Emitter
        {
            // The value must be non-null because its UserData is read at once. When UserData
            // exists, voice and pitch are copied from it. So a later Voice or VoicePitch
            // assignment overrides them, and assigning Emitter after those replaces them again.
            set
            {
                _emitter = value;
                if (_emitter.UserData != null)
                {
                    _voice = _emitter.UserData.Voice.ToString();
                    _voicePitch = _emitter.UserData.VoicePitch;
                }
            }
        }

        [DataMember]
        [ProtoMember(2)]
        public WorldEntity Receiver
        {
            set
            {
                _receiver = value;
            }
        }

        [DataMember]
        [ProtoMember(3)]
        public string Label
        {
            set { _label = value; }
        }

        [DataMember]
        [ProtoMember(4)]
        public List<MessageOption> MessageOptions
        {
            set { _messageOptions = value; }
        }

        /// <summary>
        /// Excluded from serialization, unlike the option lists around it.
        /// </summary>
        [IgnoreDataMember]
        public List<Type> ParentMessages
        {
            set { _parentMessages = value; }
        }

        [DataMember]
        [ProtoMember(5)]
        public List<MessageOption> ParentMessageOptions
        {
            set { _parentMessageOptions = value; }
        }

        [DataMember]
        [ProtoMember(6)]
        public List<MessageOption> SelectedOptions
        {
            set
            {
                _selectedOptions = value;
            }
        }

        [DataMember]
        [ProtoMember(7)]
        public WorldEntity FrequencyEntity
        {
            set { _frequencyEntity = value; }
        }

        [DataMember]
        [ProtoMember(8)]
        public Dictionary<int, string> State
        {
            set { _state = value; }
        }

        [DataMember]
        [ProtoMember(9)]
        public bool DirectMessage
        {
            set { _directMessage = value; }
        }

        [DataMember]
        [ProtoMember(10)]
        public string Voice
        {
            set { _voice = value; }
        }

        [DataMember]
        [ProtoMember(11)]
        public int VoicePitch
        {
            set { _voicePitch = value; }
        }

        /// <summary>
        /// SetState, UpdateMessageOptions, Sending, MessageSent and UpdateFlightStrip do nothing
        /// here; derived messages override the ones they need.
        /// </summary>
        public virtual void SetState()
        {
            
        }

        //
        // Sets the visibility of the message based on selected frequency.
        // Usually for ATC or GND messages
        //
        [IgnoreDataMember]
        public virtual MessageVisibilitySelection Visibility
        {
            // Only a frequency entity of type TowerFrequency gives TowerOnly, and every other type
            // falls through to GroundOnly. FrequencyEntity must be assigned first, since the
            // constructor leaves it null.
            get
            {
                if (_frequencyEntity.Type == WorldEntityType.TowerFrequency)
                    return MessageVisibilitySelection.TowerOnly;
                return MessageVisibilitySelection.GroundOnly;
            }
        }

        [IgnoreDataMember]
        public virtual bool IsAcknowledge
        {
            get { return false; }
        }

        [IgnoreDataMember]
        public MessageBase ParentMessage
        {
            set
            {
                this._parent = value;
            }
        }

        /// <summary>
        /// Starts the four lists empty so ShowMessageOptionTree can iterate without a null check.
        /// Entities, state and parent stay null until they are set.
        /// </summary>
        public MessageBase()
        {
            _parentMessageOptions = new List<MessageOption>();
            _messageOptions = new List<MessageOption>();
            _parentMessages = new List<Type>();
            _selectedOptions = new List<MessageOption>();
        }

        

        public virtual void UpdateMessageOptions()
        {

        }

        /// <summary>
        /// Writes each top-level option and all its descendants to the console, parent before
        /// children.
        /// </summary>
        public void ShowMessageOptionTree()
        {
            for (int i = 0; i < _messageOptions.Count; i++)
            {
                ShowOption(_messageOptions[i], 0);
            }
        }

        private void ShowOption(MessageOption option, int depth)
        {
            // Adds one leading space per depth level, so a grandchild of a top-level option prints
            // with two spaces before its text.
            string spaces = "";
            for (int i = 0; i < depth; i++)
            {
                spaces += " ";
            }
            Console.WriteLine(spaces + option.SynthetizableString);

            // A null Children list is treated as a leaf, which ends the recursion.
            if (option.Children != null)
            {
                for (int i = 0; i < option.Children.Count; i++)
                {
                    ShowOption(option.Children[i], depth + 1);
                }                
            }
        }


        public virtual void Sending()
        {
        }

        /// <summary>
        /// Defaults to an empty string, so a plain base message synthesizes no text.
        /// </summary>
        public virtual string SynthetizableString
        {
            get { return ""; }
        }

        public virtual void MessageSent()
        {
        }

        internal virtual void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
        }
    }
}
