/*
 * Aircraft readback to a progressive taxi instruction. ToString picks a fixed phrase from the Code
 * of the first option ground selected and appends the emitter's text. Only code 7 reads a second
 * option.
 */
using ProtoBuf;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// response from aircraft for a progressive taxi request from tower/ground
  /// </summary>
  [ProtoContract]
  [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
  public class AircraftProgressiveTaxiResponse : ATCMessage
  {
    public AircraftProgressiveTaxiResponse()
    {
      Label = "Reply";
      ParentMessages.Add(typeof(GroundProgressiveTaxiRequest));
    }

    public override bool IsAcknowledge => true;

    public override string ToString(bool synth)
    {
      // Only the first parent option decides the phrase, and the code expects at least one to be
      // present.
      var option = this.ParentMessageOptions.FirstOrDefault();
      string response = string.Empty;
      // Codes 1, 6 and 8 all give "Roger". A code not listed here leaves the phrase empty, so the
      // result starts with the comma and the emitter text.
      if (option.Code == "1")
      {
        response = "Roger";
      }
      else if (option.Code == "2")
      {
        response = "Left on the next taxiway";
      }
      else if (option.Code == "3")
      {
        response = "Right on the next taxiway";
      }
      else if (option.Code == "4")
      {
        response = "Continuing ahead";
      }
      else if (option.Code == "9")
      {
        response = "Wilco";
      }
      else if (option.Code == "5")
      {
        response = "Making 180";
      }
      else if (option.Code == "6" || option.Code == "8")
      {
        response = "Roger";
      }
      else if (option.Code == "7")
      {
        // Code 7 reads index 1, so that instruction must carry two options, for example [code 7
        // option, item crossed].
        response = $"Crossing {this.ParentMessageOptions[1].ToString(synth)}";
      }

      return $"{response}, {Emitter.ToString(synth)}";
    }
  }
}
