/*
 * Marks the aircraft's taxi reply as not an acknowledgement. Its metadata tags it with the ground
 * entity type only.
 */
using System.Runtime.Serialization;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// AtcMessageResponse to request taxi
    /// </summary>
    [ProtoContract]
    [DataContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftTaxiResponse: ATCMessage
    {
        public override bool IsAcknowledge
        {
            get { return false; }
        }
    }
}
