/*
 * Supplies the radar-contact reply options for approach, center or departure and marks the reply
 * as not an acknowledgement. UpdateMessageOptions replaces the whole option list. Non-satellite
 * airports get the set that also asks about the approach, and satellite airports get the set
 * without it.
 */
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Approach Message Request for Radar Contact Response
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure)]
    public class ApproachRadarContactResponse: ATCMessage
    {
        static readonly string SendOnly;
        static readonly string SendAndAskApproach;

        public override void UpdateMessageOptions()
        {
            if (Callsign.AirportType !=
                AirportType.Satellite)
            {
                Options = AtcOptionsLibrary.ResponsesAskApproachAsWell;
            }
            else
            {
                Options = AtcOptionsLibrary.ResponsesNoApproach;
            }
        }

        public override bool IsAcknowledge
        {
            get { return false; }
        }
    }
}
