/*
 * Builds lookup tables that map each ATC entity type to a MessageClass record, with one table for
 * aircraft messages and one for ATC messages. Initialize makes the current object the static
 * instance and then registers message types. Each registration reads the type's
 * ATCMessageAttribute and adds an entry for that entity type only when the table has none yet.
 * Both dictionaries must be assigned through their setters before Initialize runs, because
 * registration looks keys up in them directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    public class MessageClass
    {
        private ATCEntityType atcType;
        private List<MessageBase> messages;

        public ATCEntityType ATCType { set { atcType = value; } }
        public List<MessageBase> Messages { set { messages = value; } }
    }

    public class ATCMessageManager
    {
        private static ATCMessageManager instance;
        private Dictionary<ATCEntityType, MessageClass> aircraftMessagesByState;
        private Dictionary<ATCEntityType, MessageClass> atcMessagesByState;

        public static ATCMessageManager Instance {
            get {
                return instance;
            }
        }

        public Dictionary<ATCEntityType, MessageClass> AircraftMessagesByState { set { aircraftMessagesByState = value; } }

        public Dictionary<ATCEntityType, MessageClass> ATCMessagesByState { set { atcMessagesByState = value; } }

        public void Initialize()
        {
            var atcMethods = new ATCMethods();

            // This object becomes the singleton, so registration below fills the instance's
            // dictionaries.
            instance = this;
            RegisterATCMessage(typeof(UpdateGround));

            // All sixteen passes register the same type, so after the first pass adds the key, the
            // other fifteen find it and leave the dictionary unchanged.
            for (int i = 1; i <= 16; ++i)
            {
                RegisterAircraftMessage(typeof(UpdateRunways));
            }
        }

        private void RegisterAircraftMessage(Type type)
        {
            RegisterMessage(aircraftMessagesByState, type);
        }

        private void RegisterATCMessage(Type type)
        {
            RegisterMessage(atcMessagesByState, type);
        }

        private void RegisterMessage(Dictionary<ATCEntityType, MessageClass> dictionary, Type type)
        {
            MessageClass messageClass;

            // First throws InvalidOperationException when the type carries no ATCMessageAttribute;
            // inherited attributes count too, since inherit is true.
            var atcAttribute = ((ATCMessageAttribute)type.GetCustomAttributes(typeof(ATCMessageAttribute), true).First());

            if (dictionary.TryGetValue(atcAttribute.ATCType, out messageClass) == false)
            {
                messageClass = new MessageClass();
                messageClass.ATCType = atcAttribute.ATCType;
                dictionary.Add(atcAttribute.ATCType, messageClass);
            }
        }
    }
}
