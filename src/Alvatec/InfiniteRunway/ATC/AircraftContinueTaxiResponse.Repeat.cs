/*
 * Marks the aircraft's continue-taxi reply as not an acknowledgement. Its metadata tags it with
 * the ground and tower entity types.
 */
using System.Runtime.Serialization;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Aircraft response to continue taxi
    /// </summary>
    [ProtoContract]
    [DataContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class AircraftContinueTaxiResponse: ATCMessage
    {
        public override bool IsAcknowledge
        {
            get { return false; }
        }
    }
}
