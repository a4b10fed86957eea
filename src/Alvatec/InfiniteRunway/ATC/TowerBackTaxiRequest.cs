/*
 * Tower-entity message for protobuf-net with Public visibility and base option building that
 * declares three string codes.
 */
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class TowerBackTaxiRequest : ATCMessage
    {
        /// <summary>
        /// The codes are the strings "1" to "3", not integers, so they match text values rather
        /// than numbers.
        /// </summary>
        public const string Taxiway = "1";
        public const string LineUpAndWait = "2";
        public const string Expedite = "3";

        public TowerBackTaxiRequest() : base()
        {

        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
