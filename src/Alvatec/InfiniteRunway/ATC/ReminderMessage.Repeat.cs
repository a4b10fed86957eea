/*
 * Reminder message whose write-only properties each store a value and mirror it into
 * NamedArguments under a fixed key, so the named arguments are how the data leaves the object. The
 * class has no protobuf attributes and builds no reply options. SetParameters is a shortcut that
 * routes a location through the same Location setter.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center, ATCEntityType.Ground, ATCEntityType.Tower })]
    public class ReminderMessage : ATCMessage
	{
        private Coordinate _Location;
        private ReminderType _ReminderType;
        private Guid _UserID;
        private object _Tag;
        private int _Minutes;
        private bool _Triggered;

        public Coordinate Location
        {
            set
            {
                _Location = value;

                // Flattens the coordinate to a two-element object array, latitude first and then
                // longitude.
                object[] coordinates = new object[2] { value.Latitude, value.Longitude };

                NamedArguments["LOCATION"] = coordinates;
            }
        }

        public DateTime ReminderTime
        {
            set
            {
                // Kept only in the named arguments; unlike the other setters, this one has no
                // backing field.
                NamedArguments["REMINDERTIME"] = value;
            }
        }

        public ReminderType ReminderType
        {
            set
            {
                _ReminderType = value;
                // Stored as the enum's name text, not its number.
                NamedArguments["REMINDERTYPE"] = value.ToString();
            }
        }

        public Guid UserID
        {
            set
            {
                _UserID = value;
                NamedArguments["USERID"] = value.ToString();
            }
        }
        public object Tag
        {
            set
            {
                _Tag = value;
                NamedArguments["TAG"] = value;
            }
        }

        public int Minutes
        {
            set
            {
                _Minutes = value;
                NamedArguments["MINUTES"] = value;
            }
        }

        public ReminderMessage()
            : base()
        {
        }

        public override void UpdateMessageOptions()
        {
        }


        public void SetParameters(Coordinate location)
        {
            this.Location = location;
        }

        public bool Triggered
        {
            set
            {
                _Triggered = value;
                NamedArguments["Triggered"] = value;
            }
        }

    }
}
