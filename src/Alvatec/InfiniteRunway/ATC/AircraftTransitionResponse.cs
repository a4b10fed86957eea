/*
 * Tower-entity message, marked for DataContract and protobuf-net serialisation, that uses every
 * ATCMessage behaviour unchanged.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract()]
    [ProtoContract()]
    public class AircraftTransitionResponse : ATCMessage
    {
        public AircraftTransitionResponse() : base()
        {

        }
    }
}
