/*
 * Aircraft readback to a GroundCrossRunwayRequest. ToString reads the options ground picked
 * through ParentMessageOptions. If the already-instructed option is among them, it answers with a
 * plain roger; otherwise it reads back the runway being crossed.
 */
using ProtoBuf;
using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// response from aircraft for a ground request to cross a runway
  /// </summary>
  [ProtoContract]
  [DataContract]
  [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
  public class AircraftCrossRunwayResponse : ATCMessage
  {
    public AircraftCrossRunwayResponse()
    {
      Label = "Reply";
      ParentMessages.Add(typeof(GroundCrossRunwayRequest));
    }

    public override string ToString(bool synth)
    {
      // Any position in the parent options counts, so this matches whether or not the
      // already-instructed option came first.
      var alreadyInstructedOption = this.ParentMessageOptions
        .Where(x => x.Code == GroundCrossRunwayRequest.AlreadyInstructed)
        .FirstOrDefault();

      if (alreadyInstructedOption != null)
      {
        return $"Roger, {Emitter.ToString(synth)}";
      }

      // Otherwise the first parent option is the runway ground chose, so the parent must carry at
      // least one option.
      return $"Crossing {ParentMessageOptions[0].ToString(synth)}, {Emitter.ToString(synth)}";
    }

    public override bool IsAcknowledge => true;
  }
}
