/*
 * Builds the pushback request with CurrentAircraftController visibility. Setting ATISInformation
 * replaces the second sub-option of the ATIS option with a library option for the given value. At
 * satellite airports only, UpdateMessageOptions collapses the runway choice under the Availability
 * option to a single preselected best-available-runway entry. Both methods find options by their
 * Model string, so the ATIS, Availability and Runway entries must be present in Options.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for Pushback
    /// </summary>
    [ProtoContract]
    [DataContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftPushbackRequest: ATCMessage
    {
        public const string RunwayRequest = "0";

        /// <summary>
        /// Stores the value last passed to ATISInformation and is written only by its setter.
        /// </summary>
        string atisInformation;

        [ProtoMember(1)]
        public string ATISInformation
        {
            set
            {
                atisInformation = value;
                // The option whose Model equals "ATIS" has its sub-option at index 1 replaced, so
                // that option needs at least two sub-options.
                Options.Find(
                    delegate(MessageOption option)
                    {
                        return option != null && option.Model != null &&
                               option.Model.Equals("ATIS");
                    }).SubOptions[1] =
                    AtcOptionsLibrary.GetAtisInformationOption(value);
            }
        }

        public override MessageVisibilitySelection Visibility
        {
            get
            {
                return MessageVisibilitySelection.CurrentAircraftController;
            }
        }

        public override void UpdateMessageOptions()
        {
            // Non-satellite airports keep the runway options exactly as built.
            if (Callsign.AirportType !=
                AirportType.Satellite)
            {
                return;
            }

            MessageOption availability =
                Options.Find(delegate(MessageOption option)
                             {
                                 return option != null && option.Model != null &&
                                        option.Model.Equals("Availability");
                             });

            MessageOption runway =
                availability.SubOptions.Find(delegate(MessageOption option)
                                             {
                                                 return option != null &&
                                                        option.Model != null &&
                                                        option.Model.Equals("Runway");
                                             });

            // Text and identifiers are both reduced to the same single localized string. The
            // selection is then set to the first identifier, IdentifierPrefix + 0.
            runway.OptionText =
                new List<string>(
                    new String[] { mlResourcesProxy.Instance.GetString("ML_BestAvailableRunway") });
            runway.Identifiers =
                new List<string>(
                    new String[]
                        {mlResourcesProxy.Instance.GetString("ML_BestAvailableRunway")});
            
            runway.SelectedOptions =
                new List<int>(new Int32[] { Option.IdentifierPrefix + 0 });
        }
    }
}
