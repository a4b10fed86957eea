/*
 * Ground or tower instruction to cross a runway, linked to AircraftCrossingRequest as its parent.
 * UpdateMessageOptions offers the emitter's runways, with Send and Expedite as follow-up choices,
 * plus a top-level "already cleared" option. ToString and GetShortcutName read the first
 * selection, and ToString also checks the second for Expedite. AircraftCrossRunwayResponse looks
 * for the AlreadyInstructed code among its parent options.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// Sent when the ground requests to cross a runway
  /// </summary>
  [ProtoContract]
  [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
  public class GroundCrossRunwayRequest : ATCMessage
  {
    /// <summary>
    /// These codes are checked by ToString, and AlreadyInstructed is also checked by the aircraft's
    /// reply.
    /// </summary>
    public const string Expedite = "4";
    public const string AlreadyInstructed = "5";
    public GroundCrossRunwayRequest()
    {
      Label = "Cross Runway...";
      ParentMessages.Add(typeof(AircraftCrossingRequest));
    }

    /// <summary>
    /// Offered for any strip and any last received message.
    /// </summary>
    public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
    {
      // override the default base behavoir
      return true;
    }

    public override MessageVisibilitySelection Visibility
    {
      get
      {
        return MessageVisibilitySelection.Ground;
      }
    }

    public override void UpdateMessageOptions()
    {
      var otherOptions = new List<MessageOption>();
      otherOptions.Add(new MessageOption()
      {
        Label = "Send"
      });
      otherOptions.Add(new MessageOption()
      {
        Label = "Expedite",
        Code = Expedite,
        FullString = "please expedite"
      });

      // Send and Expedite are handed to GetRunwayOptions with the emitter's runways. ToString
      // expects Expedite as the second selection, after a runway.
      var options = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity, otherOptions);
      foreach (var item in options)
      {
        item.MessageGroup = 0;
      }

      // Added after the loop, so this option keeps its own message group and sits beside the
      // runways at the top level.
      options.Add(new MessageOption()
      {
        Label = "Already cleared to cross",
        Code = AlreadyInstructed,
        FullString = "you were already instructed to cross the runway",
        ShortcutText = "Alrd Clrd to Crss"
      });

      this.MessageOptions.AddRange(options);
    }

    public override string ToString(bool synth)
    {
      string result = string.Empty;
      // With the already-cleared option first, the reply is just that option's text and no runway
      // is named.
      if (this.SelectedOptions[0].Code == AlreadyInstructed)
      {
        return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth)}";
      }

      // The count and null checks let a bare [runway] or [runway, Send] path skip the expedite
      // suffix.
      if (this.SelectedOptions.Count > 1 && this.SelectedOptions[1] != null &&
        this.SelectedOptions[1].Code == Expedite)
      {
        result = $", {SelectedOptions[1].ToString(synth)}";
      }

      return $"{Receiver.ToString(synth)}, cross {this.SelectedOptions[0].ToString(synth)}{result}";
    }

    public override string GetShortcutName()
    {
      // Uses the first selection's Label; for a runway, that gives "Cross " plus the runway label.
      var option = this.SelectedOptions[0];
      return $"Cross {option.Label}";
    }
  }
}
