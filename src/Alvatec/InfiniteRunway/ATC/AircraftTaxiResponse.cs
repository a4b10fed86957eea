/*
 * Aircraft readback to ground's taxi response. It reads back the first option ground chose as the
 * destination, followed by the emitter's text.
 */
using ProtoBuf;
using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// response from aircraft for a ground request to taxi
  /// </summary>
  [ProtoContract]
  [DataContract]
  [MessageMetadata(ATCEntityType.Ground)]
  public class AircraftTaxiResponse : ATCMessage
  {
    public AircraftTaxiResponse()
    {
      Label = "Reply";
      ParentMessages.Add(typeof(GroundTaxiResponse));
    }

    public override string ToString(bool synth)
    {
      // The parent message must carry at least one option, since index 0 is read unconditionally.
      return $"Taxiing to {ParentMessageOptions[0].ToString(synth)}, {Emitter.ToString(synth)}";
    }

    public override bool IsAcknowledge => true;
  }
}
