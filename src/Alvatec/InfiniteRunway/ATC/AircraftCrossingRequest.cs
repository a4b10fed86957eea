/*
 * Aircraft request to cross a runway, offered to ground or tower. UpdateMessageOptions rebuilds
 * the option list from the receiver's runways before calling the base update. ToString then
 * phrases the request from the first selected runway.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// Sent when an aircraft requests permission to cross a runway
  /// </summary>
  [ProtoContract]
  [System.Runtime.Serialization.DataContract]
  [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
  public class AircraftCrossingRequest : ATCMessage
  {
    public AircraftCrossingRequest()
    {
      Label = "Request Runway Crossing";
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
      var options = ATCUtilities.GetRunwayOptions(this.Receiver as ATCEntity, null);
      foreach(var option in options)
      {
        // Every runway option is placed in message group 0 before it is added.
        option.MessageGroup = 0;
      }

      // The list is cleared first, so calling this again replaces the runways instead of adding a
      // second copy.
      this.MessageOptions.Clear();
      this.MessageOptions.AddRange(options);

      // The base update runs after the rebuild, so it sees only the runway options.
      base.UpdateMessageOptions();
    }

    public override string ToString(bool synth)
    {
      // SelectedOptions[0] must exist; it is the runway picked from the list built above.
      return $"{Emitter.ToString(synth)}, request permission to cross {this.SelectedOptions[0].ToString(synth)}";
    }
  }
}
