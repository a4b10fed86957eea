/*
 * Ground or tower instruction to continue taxiing, with no options. It returns a fixed phrase
 * after the receiver's text and a short label for shortcuts.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// Sent when the ground requests to continue taxiing
  /// </summary>
  [ProtoContract]
  [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
  public class GroundContinueTaxiRequest : ATCMessage
  {
    public GroundContinueTaxiRequest()
    {
      Label = "Continue Taxi";
    }

    public override MessageVisibilitySelection Visibility
    {
      get
      {
        return MessageVisibilitySelection.Ground;
      }
    }

    public override string ToString(bool synth)
    {
      return $"{Receiver.ToString(synth)}, continue taxi";
    }

    /// <summary>
    /// This short label is used instead of the full Label.
    /// </summary>
    public override string GetShortcutName()
    {
      return $"Cont. Taxi";
    }
  }
}
