/*
 * Aircraft readback to a ground or tower hold-position instruction. It is linked to
 * GroundHoldPositionRequest as its parent and always answers with the same phrase plus the
 * emitter's text.
 */
using ProtoBuf;
using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// response from aircraft for a ground request to hold position
  /// </summary>
  [ProtoContract]
  [DataContract]
  [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
  public class AircraftHoldPositionResponse : ATCMessage
  {
    public AircraftHoldPositionResponse()
    {
      Label = "Reply";
      // This links the reply to ground's hold instruction, which carries no options to read back.
      ParentMessages.Add(typeof(GroundHoldPositionRequest));
    }

    public override string ToString(bool synth)
    {
      return $"Holding position, {Emitter.ToString(synth)}";
    }

    public override bool IsAcknowledge => true;
  }
}
