/*
 * Ground or tower instruction to hold position, with no options. It returns a fixed phrase after
 * the receiver's text and a fixed shortcut label.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// Sent when the ground requests to hold position
  /// </summary>
  [ProtoContract]
  [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
  public class GroundHoldPositionRequest : ATCMessage
  {
    public GroundHoldPositionRequest()
    {
      Label = "Hold Position";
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
      return $"{Receiver.ToString(synth)}, hold position";
    }

    /// <summary>
    /// Here the shortcut text is the same as the Label.
    /// </summary>
    public override string GetShortcutName()
    {
      return string.Format("Hold Position");
    }
  }
}
