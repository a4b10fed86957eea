/*
 * Defines list rows for messages, message options and aircraft, and each one copies its data into
 * the inherited Text when it is assigned. The stored fields are not read back, except through
 * MessageOption's getter, which ItemClicked uses to find the option's index by reference.
 * MessageSelectionEntry and MessageOptionSelectionEntry return false for IsSending.
 */
using System.Collections.Generic;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    public class MessageSelectionEntry : SelectionEntry
    {
        private MessageBase message;

        public MessageBase Message 
        {
            set 
            {
                message = value;
                // Text is the message's ToString, so assigning a null message throws here.
                Text = message.ToString();
            }
        }

        public override bool IsSending
        {
            get { return false; }
        }
    }

    public class MessageOptionSelectionEntry : SelectionEntry
    {
        private List<MessageOption> parentList;
        private MessageOption msgOption;

        public List<MessageOption> ParentList
        {
            set { parentList = value; }
        }

        public MessageOption MessageOption
        {
            get { return msgOption; }
            set 
            {
                msgOption = value;
                Text = msgOption.UIString;
            }
        }

        public override bool IsSending
        {
            get { return false; }
        }
    }

    public class AirplaneSelectionEntry :  SelectionEntry
    {
        private NetworkedAircraft aircraft;
        private WorldEntity atcEntity;

        public NetworkedAircraft Aircraft 
        {
            set 
            {
                aircraft = value;
                // Text shows the call sign followed by the type in parentheses. SubText uses the
                // flight's display name if there is one and falls back to the username, and it is
                // left unset when the aircraft has no flight.
                Text = string.Format("{0} ({1})", aircraft.CallSign, aircraft.AircraftType());
                if (aircraft.Flight != null) 
                {
                    if (aircraft.Flight.DisplayName != null) 
                    {
                        SubText = aircraft.Flight.DisplayName;
                    }
                    else
                    {
                        SubText = aircraft.Flight.DisplayUsername;
                    }
                }
            }
        }
        public WorldEntity ATCEntity
        {
            set { atcEntity = value; }
        }
    }
}
