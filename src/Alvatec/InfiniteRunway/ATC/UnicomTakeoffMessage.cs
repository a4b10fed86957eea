/*
 * Builds the Unicom takeoff announcement as a three-level menu: runway, then either remaining in
 * the pattern or departing, and for departures a direction. ToString reads the chosen options by
 * position, with index 0 for the runway, 1 for the takeoff type and 2 for the direction. So a
 * pattern takeoff carries two selections and a departure carries three.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Unicom)]
    public class UnicomTakeoffMessage : ATCMessage
    {
        public UnicomTakeoffMessage()
        {
            Label = "Takeoff";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            // Each option's Code is the enum member name via nameof, which is what ToString
            // compares against to tell the takeoff types apart.
            var departureDirections = new List<MessageOption>()
            {
                new MessageOption() {MessageGroup = EntityState.DepartureDirection, Label = "North", Code = nameof (DepartureDirection.North)},
                new MessageOption() {MessageGroup = EntityState.DepartureDirection,Label = "East",Code = nameof(DepartureDirection.East)},
                new MessageOption(){MessageGroup = EntityState.DepartureDirection,Label = "South",Code = nameof(DepartureDirection.South)},
                new MessageOption(){MessageGroup = EntityState.DepartureDirection, Label = "West", Code = nameof(DepartureDirection.West)},
                new MessageOption(){MessageGroup = EntityState.DepartureDirection, Label = "Straight Out", Code = nameof(DepartureDirection.StraightOut)}};
            var takeOffType = new List<MessageOption>() {
                new MessageOption(){MessageGroup = EntityState.TakeoffType, Label = "Remaining in the Pattern", Code = nameof(TakeoffType.Pattern)},
                new MessageOption() {MessageGroup = EntityState.TakeoffType, Label = "Departing", Children = departureDirections, Code = nameof(TakeoffType.Departing)}};

            // The runway options are appended to MessageOptions before the base update runs, and
            // each runway leads to the shared takeoff-type list.
            var runwayOptions = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity, takeOffType);
            MessageOptions.AddRange(runwayOptions);
            base.UpdateMessageOptions();
        }

        public override string ToString(bool synthesizable)
        {
            var takeOffType = string.Empty;
            // SelectedOptions[2] is read only on the departing branch, since a pattern takeoff has
            // no direction selection.
            if (SelectedOptions[1].Code == nameof(TakeoffType.Pattern))
                takeOffType = "Remaining in the Pattern";
            else
                takeOffType = $"Departing {SelectedOptions[2]}";
            return $"{Receiver.ToString(synthesizable)}, {Emitter.ToString(synthesizable)} is taking off {SelectedOptions[0].ToString(synthesizable)}, {takeOffType}";
        }
    }
}
