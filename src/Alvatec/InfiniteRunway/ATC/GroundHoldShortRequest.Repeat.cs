/*
 * Hold-short request for ground with CurrentAircraftController visibility. UpdateMessageOptions
 * fills slot 0 from the airport's hold-short list, or drops slot 0 when the list is empty.
 */
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for Hold Short
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class GroundHoldShortRequest: ATCMessage
    {
        public override MessageVisibilitySelection Visibility
        {
            get
            {
                return MessageVisibilitySelection.CurrentAircraftController;
            }
        }

        public override void UpdateMessageOptions()
        {
            if (Airport.HoldShorts.Count == 0)
            {
                Options.RemoveAt(0);
            }
            else
            {
                // Slot 0 keeps the whole list as its Model. Each entry adds a text joining the
                // localized hold-short word to the entry, an identifier taken from the entry's
                // sixth character on, and its running index. Substring(5) requires each entry to
                // have at least five characters.
                Options[0].Model = Airport.HoldShorts;

                string holdShortString =
                    mlResourcesProxy.Instance.GetString(TokenConstants.HoldShort);
                int index = 0;
                Airport.HoldShorts.ForEach(
                    delegate(string holdShort)
                    {
                        Options[0].OptionText.Add(
                            holdShortString + Option.HyphenJoin + holdShort);
                        Options[0].Identifiers.Add(holdShort.Substring(5));
                        Options[0].IdentifierSelectionIndex.Add(index);
                        index++;
                    });
            }
        }
    }
}
