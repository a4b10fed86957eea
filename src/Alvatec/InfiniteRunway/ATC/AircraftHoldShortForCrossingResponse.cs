using ProtoBuf;
using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// response from aircraft for a ground request to hold position for a crossing
  /// </summary>
  [ProtoContract]
  [DataContract]
  [MessageMetadata(ATCEntityType.Ground)]
  public class AircraftHoldShortForCrossingResponse : ATCMessage
  {
    public AircraftHoldShortForCrossingResponse()
    {
      Label = "Reply";
      ParentMessages.Add(typeof(GroundHoldShortRequest));
    }

    public override string ToString(bool synth)
    {
      // The first parent option gives the point to hold short of.
      return $"Hold short of {ParentMessageOptions[0].ToString(synth)}, {Emitter.ToString(synth)}";
    }

    public override bool IsAcknowledge => true;
  }
}
