/*
 * Ground instruction to give way. It offers "Aircraft exiting runway", whose children are the
 * emitter's runways, or one of three fixed situations. ToString phrases whichever path was chosen,
 * and AircraftGiveWayResponse reads the same path back.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// Sent when the ground requests an aircraft to give way to another
  /// </summary>
  [ProtoContract]
  [MessageMetadata(ATCEntityType.Ground)]
  public class GroundGiveWayRequest : ATCMessage
  {
    public GroundGiveWayRequest()
    {
      Label = "Give way to...";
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
      var options = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity, null);
      foreach (var item in options)
      {
        // The runway children are placed in message group 0.
        item.MessageGroup = 0;
      }

      var cannedOptions = new List<MessageOption>();
      // Only this choice has children, so only it yields two selections.
      cannedOptions.Add(new MessageOption()
      {
        Label = "Aircraft exiting runway",
        Children = options
      });
      cannedOptions.Add(new MessageOption()
      {
        Label = "Aircraft on your left",
      });
      cannedOptions.Add(new MessageOption()
      {
        Label = "Aircraft on your right",
      });
      cannedOptions.Add(new MessageOption()
      {
        Label = "Aircraft ahead",
      });

      var retval = cannedOptions;
      this.MessageOptions.AddRange(retval);
    }

    public override string ToString(bool synth)
    {
      // Two selections means [Aircraft exiting runway, runway]. Any other path lowercases the text
      // of the first selection.
      if (this.SelectedOptions.Count == 2)
      {
        return $"{Receiver.ToString(synth)}, give way to aircraft exiting {this.SelectedOptions[1].ToString(synth)}";
      }
      else
      {
        return $"{Receiver.ToString(synth)}, give way to {this.SelectedOptions[0].ToString(synth).ToLower()}";
      }
    }
  }
}
