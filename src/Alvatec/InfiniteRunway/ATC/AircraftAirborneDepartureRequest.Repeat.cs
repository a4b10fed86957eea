/*
 * Tower-entity message, marked for DataContract and protobuf-net serialisation, that keeps the
 * base option building unchanged and reports Public visibility.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract()]
    [ProtoContract()]
    public class AircraftAirborneDepartureRequest : ATCMessage
    {
        public AircraftAirborneDepartureRequest() : base()
        {

        }

        /// <summary>
        /// Adds nothing to the option list the base builds.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }
    }
}
