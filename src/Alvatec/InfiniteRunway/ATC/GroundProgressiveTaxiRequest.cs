/*
 * Lets a ground or tower controller give step-by-step taxi instructions. "Cross Runway" opens a
 * list of runways, each followed by a "Send" or "Expedite" choice; the other instructions are
 * single picks. ToString and GetShortcutName branch on whether the first pick was a crossing.
 * CanShow hides the message from receivers whose app version PacketVersionManager reports as
 * incompatible with this type.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class GroundProgressiveTaxiRequest : ATCMessage
    {
        /// <summary>
        /// Instruction codes, compared as strings against MessageOption.Code. UpdateMessageOptions
        /// writes the same values as literals, so a change here must be mirrored there.
        /// </summary>
        public const string ExpectProgressive = "1";
        public const string TurnLeft = "2";
        public const string TurnRight = "3";
        public const string ContinueAhead = "4";
        public const string Make180 = "5";
        public const string ContinueAtDiscretion = "6";
        public const string CrossRunway = "7";
        public const string AlreadyClearedToCross = "8";
        public const string FollowAircraftAhead = "9";

        public GroundProgressiveTaxiRequest()
        {
            Label = "Progressive Taxi";
            ParentMessages.Add(typeof(AircraftCrossingRequest));
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Ground; }
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            bool canShow = true;

            // The message is shown whenever the receiver's AppVersionF is compatible with this
            // type, and the strip and last received message are not consulted.
            if (!PacketVersionManager.IsCompatible(GetType(), Receiver.AppVersionF, false))
            {
                canShow = false;
            }

            return canShow;
        }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> expediteList = new List<MessageOption>();


            expediteList.Add(new MessageOption() { Label = "Send" });
            // Expedite uses code "4", the same string as ContinueAhead, and ToString checks for
            // that code when appending text after a crossing.
            expediteList.Add(new MessageOption() { Label = "Expedite", Code = "4", FullString = "please expedite" });

            var options = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity, expediteList);
            foreach (var option in options)
            {
                option.MessageGroup = EntityState.CurrentRunway;
            }

            List<MessageOption> taxiInstructions = new List<MessageOption>()
            {
                new MessageOption() { Label = "Expect Progressive Taxi Instructions", Code = "1", ShortcutText = "Prog. Taxi" },
                new MessageOption() { Label = "Turn left next taxiway", Code = "2", ShortcutText = "Lft Nxt TW" },
                new MessageOption() { Label = "Turn right next taxiway", Code = "3", ShortcutText = "Rgt Nxt TW" },
                new MessageOption() { Label = "Continue straight ahead", Code = "4", ShortcutText = "Cont. Ahead" },
                new MessageOption() { Label = "Make 180", Code = "5", ShortcutText = "Make 180" },
                new MessageOption() { Label = "Continue taxi at your discretion", Code = "6", ShortcutText = "Cont. Taxi" },
                new MessageOption() { Label = "Follow Aircraft Ahead", Code = "9", ShortcutText = "Follow. Acft" },
                new MessageOption() { Label = "Already cleared to cross", Code = "8", FullString = "you were already instructed to cross the runway", ShortcutText= "Alrd Clrd to Crss" },
            };

            // Inserted at index 1, so "Cross Runway" sits right after "Expect Progressive Taxi
            // Instructions" in the menu.
            taxiInstructions.Insert(1, new MessageOption() { Label = "Cross Runway", Code = "7", Children = options });

            MessageOptions.AddRange(taxiInstructions);

        }

        public override string ToString(bool synth)
        {
            string second = string.Empty;

            if (SelectedOptions[0].Code == CrossRunway)
            {
                // Only a third option with code "4", which is Expedite, is spoken; "Send" has no
                // code and adds nothing. For example, Cross Runway, then a runway, then Expedite
                // reads "cross <runway>" followed by the Expedite option's text.
                if (SelectedOptions.Count > 2 && SelectedOptions[2] != null && SelectedOptions[2].Code == ContinueAhead)
                    second = $", {SelectedOptions[2].ToString(synth)}";

                return $"{Receiver.ToString(synth)}, cross {SelectedOptions[1].ToString(synth)}{second}";
            }
            else
            {
                // A non-crossing pick is read as the option's text, lowercased.
                return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth).ToLower()}";
            }


        }

        public override string GetShortcutName()
        {
            // A crossing uses the runway's Label, while other instructions use their ShortcutText,
            // so the "Cross Runway" option needs no ShortcutText of its own.
            if (SelectedOptions[0].Code == CrossRunway)
                return $"Cross {SelectedOptions[1].Label}";
            else
                return SelectedOptions[0].ShortcutText;
        }
    }
}
