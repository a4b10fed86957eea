/*
 * Builds a grounded aircraft's departure request to the tower and tracks that a takeoff clearance
 * is pending. Runways are built with a takeoff-type list: departing leads to a direction and then
 * a sequence choice, while remaining in the pattern leads straight to the sequence choice. The
 * pattern choice is disabled when the aircraft's flight strip has ATIS text for the receiving
 * airport containing no_pattern_work. SetState marks the clearance pending, and
 * AircraftTakeOffResponse later clears it; SetState also switches guidance to local for pattern
 * work. ToString reads the chosen path back by position.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftTakeOffRequest : ATCMessage
    {
        public AircraftTakeOffRequest()
        {
            Label = "Request Departure";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            // The flight strip is looked up by the emitting aircraft's ID; when there is no strip,
            // pattern work stays allowed.
            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
            var canTakePattern = true;
            if (flightStrip != null)
            {
                string atis;
                // Pattern work is disabled only when the returned value is non-empty and the out
                // text also contains no_pattern_work.
                if (!string.IsNullOrEmpty(flightStrip.GetATISInformation((Receiver as ATCEntity).AirportDefinition.ICAO, out atis)) && atis.Contains("no_pattern_work"))
                {
                    canTakePattern = false;
                }
            }

            // One shared list closes every branch. Send carries the code First and In Sequence
            // carries InSequence, which ToString looks for anywhere in the selection.
            var pattern = new List<MessageOption>
            {
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "Send",
                    Code = SequenceInfo.First.ToString()
                },
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "In Sequence",
                    Code = SequenceInfo.InSequence.ToString()
                }
            };

            // Straight Out and four compass directions, each leading to the same sequence list.
            var directions = new List<MessageOption>
            {
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "Straight Out",
                    Code = DepartureDirection.StraightOut.ToString(),
                    Children = pattern
                },
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "North",
                    Code = DepartureDirection.North.ToString(),
                    Children = pattern
                },
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "East",
                    Code = DepartureDirection.East.ToString(),
                    Children = pattern
                },
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "South",
                    Code = DepartureDirection.South.ToString(),
                    Children = pattern
                },
                new MessageOption
                {
                    MessageGroup = EntityState.DepartureDirection,
                    Label = "West",
                    Code = DepartureDirection.West.ToString(),
                    Children = pattern
                }
            };

            // Remaining in the Pattern skips the direction level and goes straight to the sequence
            // list, so its path is one step shorter.
            var takeoffType = new List<MessageOption>
            {
                new MessageOption
                {
                    MessageGroup = EntityState.TakeoffType,
                    Label = "Departing",
                    Children = directions,
                    Code = TakeoffType.Departing.ToString()
                },
                new MessageOption
                {
                    MessageGroup = EntityState.TakeoffType,
                    Label = "Remaining in the Pattern",
                    Enabled = canTakePattern,
                    Children = pattern,
                    Code = TakeoffType.Pattern.ToString()
                }
            };

            var runways = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity, takeoffType);

            runways.ForEach(x => x.MessageGroup = EntityState.Unknown);

            MessageOptions.AddRange(runways);
            // Base runs after the runways are appended, so it sees the full option list.
            base.UpdateMessageOptions();
        }

        public override void SetState()
        {
            // Base state is set first, then the pending flag; AircraftTakeOffResponse later sets
            // the same key to "0".
            base.SetState();
            State[EntityState.PendingTakeoffClearance] = "1";
            // Any selected option in the takeoff-type group that has the Pattern code switches
            // guidance to local.
            if (SelectedOptions.Where(x => x.MessageGroup == EntityState.TakeoffType &&
                                           x.Code == TakeoffType.Pattern.ToString())
                .Any())
            {
                State[EntityState.ATCGuidance] = ATCGuidanceType.Local.ToString();
            }
        }

        public override string ToString()
        {
            return ToString(false);
        }

        public override string ToString(bool synthesizable)
        {
            var pattern = string.Empty;
            // Index 0 is the runway and index 1 the takeoff type. On the departing path, index 2
            // is the direction.
            var typ = SelectedOptions[1];

            // InSequence is matched by code alone across all selections, so it is found at either
            // path depth.
            var inSeq =
                SelectedOptions.Where(x => x.Code == SequenceInfo.InSequence.ToString()).FirstOrDefault();
            if (typ.Code == TakeoffType.Pattern.ToString())
            {
                pattern = $"Remaining in the Pattern";
            }
            else
            {
                pattern = $"Departing {SelectedOptions[2]}";
            }

            var inSeqText = string.Empty;
            if (inSeq != null)
            {
                inSeqText = " in sequence";
            }

            var rwy = SelectedOptions[0];
            // Example: "<receiver>, <emitter>, ready for departure in sequence at <runway>,
            // Remaining in the Pattern".
            return
                $"{Receiver.ToString(synthesizable)}, {Emitter.ToString(synthesizable)}, ready for departure{inSeqText} at {rwy.ToString(synthesizable)}, {pattern}";
        }
    }
}
