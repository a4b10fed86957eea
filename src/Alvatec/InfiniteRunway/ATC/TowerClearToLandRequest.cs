/*
 * Tower-entity message with Public visibility that marks the flight strip Final and, when sent,
 * claims a clearance number unless its text contains EXIT.
 */
using System;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerClearToLandRequest : ATCMessage
    {
        public TowerClearToLandRequest() : base()
        {

        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            base.UpdateFlightStrip(flightStrip);

            flightStrip.CurrentState = ATCFlightStrip.FlightState.Final;
        }

        public override void Sending()
        {
            // The number is claimed before base.Sending runs, so the base already sees ClearanceNo
            // set.
            if (!RawText.Contains("EXIT"))
            {
                ClearanceNo = TowerManager.Instance.ClaimTakeoffClearanceNo();
            }

            base.Sending();
        }

        /// <summary>
        /// Empty and without a base call, so no base options are built for this message.
        /// </summary>
        public override void UpdateMessageOptions()
        {
        }
    }
}
