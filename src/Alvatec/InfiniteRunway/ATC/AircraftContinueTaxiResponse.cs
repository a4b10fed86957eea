/*
 * Aircraft readback to a ground or tower instruction to continue taxiing. The constructor ties the
 * reply to GroundContinueTaxiRequest as its parent message type, and ToString returns a fixed
 * phrase followed by the emitter's own text.
 */
using ProtoBuf;
using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// response from aircraft for a ground request to continue taxi
  /// </summary>
  [ProtoContract]
  [DataContract]
  [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
  public class AircraftContinueTaxiResponse : ATCMessage
  {
    public AircraftContinueTaxiResponse()
    {
      Label = "Reply";
      // This is registered as the parent type, so the reply is linked to ground's continue-taxi
      // instruction and not to any aircraft request.
      ParentMessages.Add(typeof(GroundContinueTaxiRequest));
    }

    public override bool IsAcknowledge => true;

    public override string ToString(bool synth)
    {
      // The wording does not depend on any selected or parent option, so this reply needs no
      // options.
      return $"Continue taxi, {Emitter.ToString(synth)}";
    }
  }
}
