/*
 * Builds the tower's approval of an AircraftAirborneDepartureRequest as a one-level choice of
 * compass direction. It then renders the approval as a sentence naming the receiver and the chosen
 * direction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class TowerAirborneDepartureResponse : ATCMessage
    {
        public TowerAirborneDepartureResponse()
        {
            Label = "Approve Departure Request";
            ParentMessages.Add(typeof(AircraftAirborneDepartureRequest));
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        public override void UpdateMessageOptions()
        {
            // Four compass directions, with DepartureDirection names as codes. Unlike the ground
            // takeoff request, there is no Straight Out and no follow-on sequence choice.
            var directions = new List<MessageOption>
            {
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "North",
                    Code = DepartureDirection.North.ToString()
                },
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "East",
                    Code = DepartureDirection.East.ToString()
                },
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "South",
                    Code = DepartureDirection.South.ToString()
                },
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "West",
                    Code = DepartureDirection.West.ToString()
                }
            };
            MessageOptions.AddRange(directions);
            // Base runs after the directions are appended, so it sees them.
            base.UpdateMessageOptions();
        }

        /// <summary>
        /// Only index 0 exists in this flat tree, e.g. "&lt;receiver&gt;, departure to the
        /// &lt;direction&gt; is approved."
        /// </summary>
        public override string ToString(bool synthesizable)
        {
            return
                $"{Receiver.ToString(synthesizable)}, departure to the {SelectedOptions[0].ToString(synthesizable)} is approved.";
        }
    }
}
