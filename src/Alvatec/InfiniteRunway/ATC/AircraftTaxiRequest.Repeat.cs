/*
 * Builds the taxi request with CurrentAircraftController visibility. The ATISInformation setter
 * replaces the second sub-option of the option whose Model is "ATIS" with a library option for the
 * new value. At satellite airports, UpdateMessageOptions narrows the Runway sub-option of the
 * Availability option to one preselected best-available-runway entry. It stops without changes
 * when either of those options is missing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// AtcMessageRequest for taxi.
    /// </summary>
    [ProtoContract]
    [DataContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftTaxiRequest: ATCMessage
    {
        /// <summary>
        /// Stores the value last passed to ATISInformation.
        /// </summary>
        string atisInformation;

        [ProtoMember(1)]
        public string ATISInformation
        {
            set
            {
                atisInformation = value;
                // Find needs an option with Model "ATIS" that holds at least two sub-options,
                // because index 1 is overwritten.
                Options.Find(delegate(MessageOption option)
                                              {
                                                  return option != null &&
                                                         option.Model != null &&
                                                         option.Model.Equals(
                                                             "ATIS");
                                              }).SubOptions[1] =
                    AtcOptionsLibrary.GetAtisInformationOption(
                        value);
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
            // Only satellite airports get the best-available-runway choice; all other airports
            // keep their runway list.
            if (Callsign.AirportType !=
                AirportType.Satellite)
            {
                return;
            }
            
            MessageOption availability =
                Options.Find(delegate(MessageOption option)
                                              {
                                                  return option != null &&
                                                         option.Model != null &&
                                                         option.Model.Equals(
                                                             "Availability");
                                              });
            
            // With no Availability option there is nothing to narrow, so the options stay
            // unchanged.
            if (availability == null)
            {
                return;
            }

            MessageOption runway =
                availability.SubOptions.Find(
                    delegate(MessageOption option)
                    {
                        return option != null && option.Model != null &&
                               option.Model.Equals("Runway");
                    });
            
            if (runway == null)
            {
                return;
            }
            
            // Text and identifiers become one matching localized entry, and the selection points
            // at IdentifierPrefix + 0, the first identifier.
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
