/*
 * Aircraft taxi request to Ground. UpdateMessageOptions offers up to four kinds of destination:
 * the active runway, a specific runway, a chosen parking spot and any parking. It also records
 * ATIS information from the emitter's flight strip. ToString switches on the code of the first
 * selection and reads the deeper selections by position.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using RenleLix.Cloud.Models.DataTransfer;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftTaxiRequest : ATCMessage
    {
        /// <summary>
        /// Proto field 1. It is set only when the flight strip yields non-empty ATIS text, and it
        /// is appended to the runway phrasings only.
        /// </summary>
        [ProtoMember(1)] public string ATISInformation { get; set; }

        public AircraftTaxiRequest()
        {
            Label = "Request Taxi";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            var crossableRunways = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);

            foreach (var opt in crossableRunways)
            {
                opt.MessageGroup = EntityState.RunwayCrossingRequest;
            }

            // Top-level options are built in this order: Active Runway, Request Specific Runway,
            // Choose Parking when the receiving airport has parking options, then Parking (Any).
            var options = new List<MessageOption>();

            options.Add(new MessageOption
                {Label = "Active Runway", Code = "Active"});

            options.Add(new MessageOption
                {Label = "Request Specific Runway", Code = "Runway", Children = crossableRunways});

            var parkingOptions = ATCUtilities.GetParkingOptions((Receiver as ATCEntity));

            // An empty parking list would leave a branch with nothing to pick, so Choose Parking
            // is left out entirely in that case.
            if (parkingOptions.Count != 0)
            {
                options.Add(new MessageOption
                    {Label = "Choose Parking", Code = "SpecificParking", Children = parkingOptions});
            }

            options.Add(new MessageOption
                {Label = "Parking (Any)", Code = "Parking"});

            var strip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);

            if (strip != null)
            {
                var atisInfo = strip.GetATISInformation((Receiver as ATCEntity).AirportDefinition.ICAO, out var usedATIS);
                if (!string.IsNullOrEmpty(atisInfo))
                {
                    ATISInformation = atisInfo;
                }
            }

            MessageOptions.AddRange(options);
        }

        public override string ToString(bool synth)
        {
            var sb = string.Empty;

            var sbInfo = string.Empty;


            if (!string.IsNullOrEmpty(ATISInformation))
            {
                sbInfo = $" with information {ATISInformation}";
            }

            // The code of the first selection picks the phrasing. A code that matches none of the
            // branches returns an empty string.
            var o = SelectedOptions[0].Code;

            if (o == "Active")
            {
                sb = $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, ready to taxi{sbInfo}";
            }
            else if (o == "Runway")
            {
                sb =
                    $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, ready to taxi to {SelectedOptions[1].ToString(synth)}{sbInfo}";
            }
            else if (o == "Parking")
            {
                // Any-parking reuses the selected top-level option's own text and carries no ATIS
                // information.
                sb =
                    $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, request taxi to {SelectedOptions[0].ToString(synth)}";
            }
            else if (o == "SpecificParking")
            {
                // For a specific parking, index 1 is the parking area and index 2 the spot under
                // it. A spot code equal to AnySpotIdentifier drops the spot and names only the
                // area, giving "request taxi to the <area>".
                var selectedOption = SelectedOptions[1];
                var selectedChild = SelectedOptions[2];

                if (selectedChild.Code == ATCUtilities.AnySpotIdentifier)
                {
                    sb =
                        $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, request taxi to the {selectedOption.ToString(synth)}";
                }
                else
                {
                    sb =
                        $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, request taxi to {selectedChild.ToString(synth)} at the {selectedOption.ToString(synth)}";
                }
            }

            return sb;
        }
    }
}
