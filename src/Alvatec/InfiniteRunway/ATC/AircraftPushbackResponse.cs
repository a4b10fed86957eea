/*
 * Aircraft readback to ground's pushback response. It always returns a fixed approval phrase
 * followed by the emitter's text.
 */
using ProtoBuf;
using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// response from aircraft for a ground request to pushback
  /// </summary>
  [ProtoContract]
  [DataContract]
  [MessageMetadata(ATCEntityType.Ground)]
  public class AircraftPushbackResponse : ATCMessage
  {
    public AircraftPushbackResponse()
    {
      Label = "Reply";
      // The parent is GroundPushbackResponse, so this reply answers ground's reply and not the
      // aircraft's own request.
      ParentMessages.Add(typeof(GroundPushbackResponse));
    }

    public override bool IsAcknowledge => true;

    public override string ToString(bool synth)
    {
      return $"Pushback approved, {Emitter.ToString(synth)}";
    }
  }
}
