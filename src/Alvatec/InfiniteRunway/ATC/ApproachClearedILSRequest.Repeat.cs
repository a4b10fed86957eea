/*
 * Defines the ILS clearance message for an airport ICAO, carrying a maintain-altitude string and a
 * guidance type. UpdateFlightStrip sets the final approach course from the airport's first runway.
 * UpdateMessageOptions offers one clearance option with three accepted readbacks naming that
 * runway. Sending posts a localized announcement built from the username, callsign and ICAO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachClearedILSRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string ICAO { private get; set; }
        [ProtoMember(2)]
        public string MaintainAltString { private get; set; }
        [ProtoMember(3)]
        public ATCGuidanceType GuidanceType { private get; set; }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            // Each ?. step yields null when the airport, its runway list or its first runway is
            // missing; in that case the strip is left untouched.
            var runwayIdentifier = Airport.Get(ICAO)?.Runways?.FirstOrDefault()?.Name;
            // A runway name is split on '/' and rebuilt from its first two parts. "09/27" stays
            // "09/27". A name without a slash, such as "09", becomes "09/", because
            // ElementAtOrDefault(1) returns null, which interpolates as empty.
            if (runwayIdentifier != default)
                flightStrip.FinalApproachCourse = $"{runwayIdentifier.Split('/')[0]}/{runwayIdentifier.Split('/').ElementAtOrDefault(1)}";
        }

        public override void UpdateMessageOptions()
        {
            MessageOptions = new List<MessageOption>
            {
                new PredefinedMessageOption(string.Format(AppState.Instance.LocalizationManager.GetString("CFOOO"), ApproachCodeHandlerEx.SpokenIcao(this.ICAO), MaintainAltString),
                    "ILSApproached",
                    string.Format(AppState.Instance.LocalizationManager.GetString("CFOOD"), this.Callsign))
                {
                    // The three accepted readbacks use the localized RogerWrite phrasing or
                    // "Cleared ILS" with or without a leading "Roger". They dereference
                    // Airport.Get(ICAO) and its first runway directly, so an airport with at least
                    // one runway must exist for ICAO.
                    ValidOutput = new[]
                    {
                        $"{ApproachCodeHandlerEx.SpokenCallsign(this.Callsign)}, {AppState.Instance.LocalizationManager.GetString("RogerWrite")} ILS {AppState.Instance.LocalizationManager.GetResourceString(this.ICAO)} Runway {Airport.Get(this.ICAO).Runways.FirstOrDefault().Name}",
                        $"Roger {this.Callsign}, Cleared ILS to Runway {Airport.Get(this.ICAO).Runways.FirstOrDefault().Name}, {ApproachCodeHandlerEx.SpokenIcao(this.ICAO)}",
                        $"{this.Callsign}, Cleared ILS to Runway {Airport.Get(this.ICAO).Runways.FirstOrDefault().Name}, {ApproachCodeHandlerEx.SpokenIcao(this.ICAO)}"
                    },
                    CanRecordOutput = true
                }
            };
        }
        public override void Sending()
        {
            var profile = (PlayerProfile)AppState.Instance.LoggedInAccount.Profile;

            // The localized template receives the username, callsign and ICAO as format arguments
            // 0, 1 and 2.
            FrmGroupsChat.Current.SendOutputMessage(string.Format(AppState.Instance.LocalizationManager.GetString("IFRDepartureOnApproachMessage"), profile.Username, this.Callsign, this.ICAO));
        }
    }
}
