/*
 * Defines a STAR descent request that carries a procedure name and type. Its flight-strip update
 * copies the IFATC route into the parsed route only when a matching flight plan entry is found.
 */
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachStarDescentRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string ProcedureName { private get; set; }
        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { private get; set; }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            // Finds the user whose flightId equals DestinationID, then that user's flight plan
            // item located at OriginatingICAO. If either lookup finds nothing, destination stays
            // null and ParsedRoute is not changed.
            var person = AppState.Instance.PRIRETRO.State.UsersList.Value.FirstOrDefault(x => x.flightId == DestinationID);
            var destination = person?.flightPlanItems.FirstOrDefault(d => d.location == OriginatingICAO);

            if (destination != default)
                flightStrip.ParsedRoute = flightStrip.IFATCRoute;
        }
    }
}
