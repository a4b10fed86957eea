/*
 * Tower-entity message, marked for DataContract and protobuf-net serialisation, that differs from
 * ATCMessage only in its visibility.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract()]
    [ProtoContract()]
    public class AircraftGoAroundRequest : ATCMessage
    {
        public AircraftGoAroundRequest() : base()
        {

        }

        /// <summary>
        /// Multiplayer rather than Public, unlike most Tower messages in these files.
        /// </summary>
        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Multiplayer; }
        }
    }
}
