/*
 * Tower-entity message with base option building and six string codes; it has no serialisation
 * attributes and no visibility override.
 */
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerExitRunwayRequest : ATCMessage
    {
        /// <summary>
        /// The codes are the strings "0" to "5", one for each constant.
        /// </summary>
        public const string Right = "0";
        public const string Left = "1";
        public const string CrossRunway = "2";
        public const string HoldShortRunway = "3";
        public const string Expedite = "4";
        public const string Any = "5";

        public TowerExitRunwayRequest() : base()
        {
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
