using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Approach Message Request for Report Field In Sight Request
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure)]
    public class ApproachReportFieldInSightRequest: ATCMessage
    {
    }
}
