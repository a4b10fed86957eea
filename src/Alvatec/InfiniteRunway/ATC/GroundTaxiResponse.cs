/*
 * Lets a ground controller send a taxi clearance to a runway or to parking, carrying the drawn
 * route in PathItems. When applied to a flight strip, it removes the assigned airspeed, altitude
 * and heading state. It then stores the route on the strip and finally runs the base update.
 */
using System.Collections.Generic;
using ProtoBuf;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class GroundTaxiResponse : ATCMessage
    {
        public GroundTaxiResponse()
        {
            Label = "Taxi to...";
        }

        /// <summary>
        /// The route the controller drew on the map, from the aircraft to the runway or parking.
        /// </summary>
        [ProtoMember(1)]
        public TaxiwayPathItem[] PathItems { get; set; }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Ground; }
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            flightStrip.RemoveState(EntityState.AirspeedRequirement);
            flightStrip.RemoveState(EntityState.AssignedAirspeed);
            flightStrip.RemoveState(EntityState.AssignedAltitude);
            flightStrip.RemoveState(EntityState.AssignedHeading);
            // The strip receives this array reference, not a copy, and a null PathItems is stored
            // as null.
            flightStrip.CurrentTaxiPathItems = PathItems;
            base.UpdateFlightStrip(flightStrip);

            

        }

        public override void UpdateMessageOptions()
        {
            // Unlike most runway lists here, these options are not retagged with a MessageGroup.
            var options = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity);

            // "Parking" has no Code, and ToString recognises it by its Label alone.
            options.Add(new MessageOption() { Label = "Parking", ShortcutText = "Parking" });
            MessageOptions.AddRange(options);
        }

        public override string ToString(bool synth)
        {
            string withTower = string.Empty;

            // Any destination other than Parking adds the contact-tower clause, for example
            // "<callsign>, taxi to <runway>, contact tower when ready." ending with a full stop.
            if (SelectedOptions[0].Label != "Parking")
                withTower = ", contact tower when ready.";

            return $"{Receiver.ToString(synth)}, taxi to {SelectedOptions[0].ToString(synth)}{withTower}";
        }

        public override string GetShortcutName()
        {
            return $"Taxi {SelectedOptions[0].ShortcutText}";
        }
    }
}
