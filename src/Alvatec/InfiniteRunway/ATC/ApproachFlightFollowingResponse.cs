/*
 * Defines the controller's flight-following reply. It offers a positive option keyed "CMaintained"
 * that reads back the simple spoken position, and a negative "Wait" option. Its flight-strip
 * update derives the final approach course from the arrival airport's first runway.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachFlightFollowingResponse : ATCMessage
    {
        public override void UpdateMessageOptions()
        {
            // The positive option's accepted readback formats CTOO with the spoken position and
            // the short callsign. The negative option prefixes the spoken callsign to the
            // localized CMNYNP text.
            MessageOptions = new List<MessageOption>
            {
                new PredefinedMessageOption(string.Format(AppState.Instance.LocalizationManager.GetString("CFOOCTOO"), SpokenCurrentPositionSimple), "CMaintained", string.Format(AppState.Instance.LocalizationManager.GetString("CFOOCTOD"), Callsign))
                {
                    CanRecordOutput = true,
                    ValidOutput = new[]
                    {
                        string.Format(AppState.Instance.LocalizationManager.GetString("CTOO"), SpokenCurrentPositionSimple, SpokenShortcallsign)
                    }
                },
                new MessageOption() { Payload = "Wait", Category = OptionCategory.Negative, Label = "Hold on.", OutputMessage = $"{SpokenCallsign}, {AppState.Instance.LocalizationManager.GetString("CMNYNP")}" }
            };
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            // The airport comes from the strip's arrival information rather than from a message
            // field. When that airport is not found, runwayIdentifier is null and
            // FinalApproachCourse is left unchanged.
            var destinationAirport = Airport.Get(flightStrip.ArrivalAirportInformation.ICAOAirport);
            var runwayIdentifier = destinationAirport?.Runways.FirstOrDefault()?.Name;
            // This uses the same split as the ILS clearance: "27L/09R" stays "27L/09R", while
            // "27L" becomes "27L/".
            if (runwayIdentifier != default)
                flightStrip.FinalApproachCourse = $"{runwayIdentifier.Split('/')[0]}/{runwayIdentifier.Split('/').ElementAtOrDefault(1)}";
        }
    }
}
