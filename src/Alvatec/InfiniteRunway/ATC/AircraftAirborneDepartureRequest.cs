/*
 * Defines an airborne pilot's request to the tower to depart toward one of four compass
 * directions. UpdateMessageOptions offers the four directions as a single choice group tagged
 * EntityState.DepartureDirection. ToString reads back whichever direction was picked, which is the
 * first selected option.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftAirborneDepartureRequest : ATCMessage
    {
        public AircraftAirborneDepartureRequest()
        {
            Label = "Request Departure";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override void UpdateMessageOptions()
        {
            var options = new List<MessageOption>
            {
                new MessageOption() { MessageGroup = EntityState.DepartureDirection, Label = "North", Code = DepartureDirection.North.ToString()  },
                new MessageOption() { MessageGroup = EntityState.DepartureDirection, Label = "East", Code = DepartureDirection.East.ToString()  },
                new MessageOption() { MessageGroup = EntityState.DepartureDirection, Label = "South", Code = DepartureDirection.South.ToString() },
                new MessageOption() { MessageGroup = EntityState.DepartureDirection, Label = "West", Code = DepartureDirection.West.ToString()  }
            };

            MessageOptions.AddRange(options);
            base.UpdateMessageOptions();
        }

        public override string ToString(bool synthesizable)
        {
            // SelectedOptions[0] is the chosen direction, so an empty selection makes this indexer
            // throw. For example, picking East gives the callsign, then "requesting departure to
            // the", then the East option's own text.
            return $"{Emitter.ToString(synthesizable)}, requesting departure to the {SelectedOptions[0].ToString(synthesizable)}";
        }
    }
}
