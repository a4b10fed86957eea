/*
 * Announces a takeoff to Unicom with the runway, the takeoff type and, for departures, a
 * direction. The choices are built as a tree: the two takeoff types go to GetRunwayOptions, and
 * only Departing carries the five direction children. ToString reads a third selection only when
 * the takeoff type is not Pattern.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    [ProtoContract]
    public class UnicomTakeoffMessage : ATCMessage
    {
        
        public UnicomTakeoffMessage()
        {
            Label = "Takeoff";

        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            var optionsChildren = new List<MessageOption>
            {
                new MessageOption { MessageGroup=EntityState.DepartureDirection, Label = "North", Code = DepartureDirection.North.ToString() },
                new MessageOption { MessageGroup=EntityState.DepartureDirection, Label = "East" , Code = DepartureDirection.East.ToString() },
                new MessageOption { MessageGroup=EntityState.DepartureDirection, Label = "South", Code = DepartureDirection.South.ToString() },
                new MessageOption { MessageGroup=EntityState.DepartureDirection, Label = "West", Code = DepartureDirection.West.ToString() },
                new MessageOption { MessageGroup=EntityState.DepartureDirection, Label = "Straight Out", Code = DepartureDirection.StraightOut.ToString()}
            };

            // Each option carries the EntityState group it answers, TakeoffType or
            // DepartureDirection, and uses the enum name as its Code.
            var takeoffTypes = new List<MessageOption>
            {
                new MessageOption { MessageGroup=EntityState.TakeoffType, Label = "Remaining in the Pattern", Code = TakeoffType.Pattern.ToString() },
                new MessageOption { MessageGroup=EntityState.TakeoffType, Label = "Departing" , Children = optionsChildren, Code = TakeoffType.Departing.ToString()}
            };

            var runwayOptions = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity, takeoffTypes);
            MessageOptions.AddRange(runwayOptions);
            // The base options are added after the runway tree, so they follow it in
            // MessageOptions.
            base.UpdateMessageOptions();
        }

        public override string ToString(bool synthesizable)
        {
            var departing = string.Empty;
            // The takeoff type is recognised by Code, not by label; any other code, Departing
            // included, takes the branch that reads a third selection.
            if (SelectedOptions[1].Code == TakeoffType.Pattern.ToString())
            {
                departing = "Remaining in the Pattern";
            } else
            {
                // The direction option is formatted with its plain ToString, even when
                // synthesizable is true.
                departing = string.Format("Departing {0}", SelectedOptions[2]);
            }

            return string.Format("{0}, {1} is taking off {2}, {3}", Receiver.ToString(synthesizable), Emitter.ToString(synthesizable), SelectedOptions[0].ToString(synthesizable), departing);
        }
    }
}
