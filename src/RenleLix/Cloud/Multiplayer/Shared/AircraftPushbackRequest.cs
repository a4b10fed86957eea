/*
 * Aircraft request to Ground for pushback. UpdateMessageOptions takes ATIS information from the
 * emitter's flight strip and offers either a plain send or a runway request, with the receiving
 * airport's runways as children. ToString then builds the call, adding the ATIS part and, when the
 * runway branch was chosen, the requested runway.
 */
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftPushbackRequest : ATCMessage
    {
        /// <summary>
        /// Code of the "Request Specific Runway" option. ToString tests SelectedOptions[0] against
        /// it to decide whether SelectedOptions[1] holds a runway.
        /// </summary>
        public const string RunwayRequest = "0";


        /// <summary>
        /// Serialized as proto field 1 with the message. It stays unset when there is no flight
        /// strip or the strip returns no ATIS text.
        /// </summary>
        [ProtoMember(1)] public string ATISInformation { get; set; }

        public AircraftPushbackRequest()
        {
            Label = "Request Pushback";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            var strip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);

            if (strip != null)
            {
                // ATIS is looked up for the ICAO of the receiving facility's airport. The out
                // value is not used here.
                var atisInfo = strip.GetATISInformation((Receiver as ATCEntity).AirportDefinition.ICAO, out var usedATIS);
                if (!string.IsNullOrEmpty(atisInfo))
                {
                    ATISInformation = atisInfo;
                }
            }

            MessageOptions.Add(new MessageOption {Label = "Send"});

            var specificRunwayOption = new MessageOption {Label = "Request Specific Runway", Code = RunwayRequest};

            MessageOptions.Add(specificRunwayOption);

            var crossableRunways = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);

            foreach (var opt in crossableRunways)
            {
                opt.MessageGroup = EntityState.RunwayCrossingRequest;
            }

            specificRunwayOption.Children.AddRange(crossableRunways);

            base.UpdateMessageOptions();
        }

        public override string ToString(bool synth)
        {
            var sbInfo = string.Empty;

            if (!string.IsNullOrEmpty(ATISInformation))
            {
                sbInfo = $" with information {ATISInformation}";
            }

            var baseResponse = string.Empty;

            // The synthesized variant spells "push back" as two words, while the displayed text
            // keeps "pushback".
            if (synth)
            {
                baseResponse =
                    $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, ready for push back{sbInfo}";
            }
            else
            {
                baseResponse =
                    $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, ready for pushback{sbInfo}";
            }

            if (SelectedOptions != null && SelectedOptions.Any() && SelectedOptions[0] != null &&
                SelectedOptions[0].Code == RunwayRequest)
            {
                baseResponse += $", requesting {SelectedOptions[1].ToString(synth)}";
            }

            return baseResponse;
        }
    }
}
