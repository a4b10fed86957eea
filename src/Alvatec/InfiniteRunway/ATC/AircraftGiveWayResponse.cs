/*
 * Aircraft readback to a ground give-way instruction. ToString rebuilds the phrase from the
 * options ground selected in GroundGiveWayRequest, and it names a runway only when that runway was
 * chosen.
 */
using ProtoBuf;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// response from aircraft for a ground request to give way
  /// </summary>
  [ProtoContract]
  [MessageMetadata(ATCEntityType.Ground)]
  public class AircraftGiveWayResponse : ATCMessage
  {
    public AircraftGiveWayResponse()
    {
      Label = "Reply";
      ParentMessages.Add(typeof(GroundGiveWayRequest));
    }

    public override bool IsAcknowledge => true;

    public override string ToString(bool synth)
    {
      var response = string.Empty;
      // Two parent options means ground picked "Aircraft exiting runway" and then one of its
      // runway children, so index 1 is the runway. Any other count gives the generic phrase.
      if (this.ParentMessageOptions.Count == 2)
      {
        response = $"Give way to aircraft exiting {this.ParentMessageOptions[1].ToString(synth)}";
      }
      else
      {
        response = $"Give way to aircraft";
      }

      return $"{response}, {Emitter.ToString(synth)}";
    }
  }
}
