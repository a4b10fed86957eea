/*
 * Emergency call that serializes EstimatedRangeTime as field 1. When no target facility is set, it
 * becomes visible to all but scoped to Unicom, and sending tags it with the EMERGENCY help
 * message.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Unicom, ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Center, ATCEntityType.Approach, ATCEntityType.Departure })]
    [ProtoContract()]
	public class AircraftEmercencyRequest : ATCMessage
	{
        // Fuel-state codes held as strings rather than numbers.
        public const string MinimumFuel = "1";
        public const string EmergencyFuel = "2";

		[ProtoMember(1)]
		public int EstimatedRangeTime { set; get; }

        public override MessageVisibilitySelection Visibility
        {
            get
            {
                // the unicom is the only one that visibility matters too.
                if (ToFacilityID == Guid.Empty)
                {
                    return new MessageVisibilitySelection(MessageVisibilities.All, new List<ATCEntityType>() { ATCEntityType.Unicom });
                }

                return base.Visibility;
            }
        }
		public AircraftEmercencyRequest()
		{
		}

        public override void UpdateMessageOptions()
        {       
        }

        public override void Sending()
        {
            base.Sending();
            // Assigned after base.Sending, so it replaces anything the base step leaves in
            // HelpMessage.
            this.HelpMessage = "EMERGENCY";
        }

	}
}
