/*
 * Converts the simulator's airport and frequency data, and the cloud session's controller rules,
 * into the ATC layer's definition types. Airport lookups read from InfiniteRunwayCore's managers
 * or from SimInterface's aviation data, and each result passes through
 * ATCUtils.ToATCAirportDefinition. Frequency methods build ATCFrequencyDefinition objects from
 * Frequency records and put an ICAO code in AirportName when one can be found. The ghost
 * permissions look up the current session's ATCControllerRules using the current user's ATCRank as
 * the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Utils;
using RenleLix.Cloud.Models.DataTransfer;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway
{
    public class IFATCAviationDataManager : ATCAviationDataManager
    {
        public override ATCAirportDefinition[] GetAirportsInRange(Coordinate coordinate)
        {
            // Returns the ATC manager's NearestAirports, converted one by one, in that list's
            // order.
            return InfiniteRunwayCore.Instance.ATCManager.NearestAirports.Select(x => ATCUtils.ToATCAirportDefinition(x)).ToArray();
        }

        public override ATCAirportDefinition GetNearestAirport(Coordinate location)
        {
            // Searches a 10 nautical mile radius, converted to meters for the range query, and
            // keeps the airport closest to the location. FirstOrDefault yields null when no
            // airport is in range.
            var airport = InfiniteRunwayCore.Instance.AviationDataManager.GetAirportsInRange(location, FlightSimUtils.ConvertNauticalMilesToMeters(10f))
            .OrderBy(w => FlightSimUtils.DistanceBetweenCoordinates(w.Location, location)).FirstOrDefault();
            return airport != null ? ATCUtils.ToATCAirportDefinition(airport) : null;
        }

        public override ATCAirportDefinition GetAirport(string airportICAO)
        {
            // No airport matching the ICAO code gives null, which is passed on to the caller.
            AirportDefinition airportDefinition = SimInterface.Instance.AviationData.GetAirportDefinition(airportICAO);
            if(airportDefinition == null) 
            { 
                return null; 
            } 
            return ATCUtils.ToATCAirportDefinition(airportDefinition); 
        }

        public override ATCFrequencyDefinition[] GetActiveFrequencies(Coordinate coordinate)
        {
            List<ATCFrequencyDefinition> atcFrequencyDefinitions = new List<ATCFrequencyDefinition>();
            // Nearby frequencies are keyed by ID, so an active frequency is kept only if its key
            // is found within this 200000 radius.
            var frequencies = SimInterface.Instance.AviationData.GetFrequenciesInRange(coordinate, 200000);
            foreach (var activeFrequency in InfiniteRunwayCore.Instance.ATCManager.World.ActiveATCFrequencies)
            {
                if (frequencies.TryGetValue(activeFrequency.Key, out var frequency))
                {
                    // Skips an ID already added, scanning the result list on each pass.
                    if (!atcFrequencyDefinitions.Where(x => activeFrequency.Key == x.FrequencyID).Any())
                    {
                        // AirportName holds the ICAO code, or stays null for a frequency with no
                        // airport.
                        string airportICAO = null;
                        if (frequency.Airport != null)
                        {
                            airportICAO = frequency.Airport.ICAO;
                        }
                        atcFrequencyDefinitions.Add(new ATCFrequencyDefinition
                        {
                            IntegerFrequency = frequency.IntegerFrequency,
                            Name = frequency.FriendlyName,
                            AirportName = airportICAO,
                            Type = ATCUtils.ToEntityType(frequency.FrequencyType),
                            FrequencyID = frequency.FrequencyID
                        });
                    }
                }
            }
            return atcFrequencyDefinitions.ToArray();
        }

        public override float GetMagneticVariation(Coordinate coordinate)
        {
            return (float)MagneticVariation.GetMagneticVariation(coordinate);
        }

        public override ATCFrequencyDefinition GetFrequencyDefinition(Guid frequencyID)
        {
            ATCFrequencyDefinition atcFrequencyDefinition = null;
            Frequency frequency = null;
            // A null result from GetFrequencyById makes the method return null.
            if ((frequency = InfiniteRunwayCore.Instance.AviationDataManager.GetFrequencyById(frequencyID, true)) != null)
            {
                string airportICAO = null;
                if (frequency.Airport == null)
                {
                    // Without a single Airport, the first ID in Airports is resolved to an ICAO
                    // code. With neither, AirportName stays null.
                    if (frequency.Airports != null && frequency.Airports.Length > 0)
                    {
                        airportICAO = InfiniteRunwayCore.Instance.AviationDataManager.AirportDefinitions.GetICAOFromId(
                            frequency.Airports[0]);
                    }
                }
                else
                {
                    airportICAO = frequency.Airport.ICAO;
                }
                // FrequencyID is set from the requested ID, not read from the record.
                atcFrequencyDefinition = new ATCFrequencyDefinition
                {
                    IntegerFrequency = frequency.IntegerFrequency,
                    Name = frequency.FriendlyName,
                    AirportName = airportICAO,
                    Type = ATCUtils.ToEntityType(frequency.FrequencyType),
                    FrequencyID = frequencyID
                };
            }
            return atcFrequencyDefinition;
        }

        public override bool IsAdmin()
        {
            // Always false, so this manager never reports admin rights.
            return false;
        }

        public override bool CanHardGhost
        {
            get 
            {
                // ATCRank indexes ATCControllerRules, so rank 2 with three rules reads rules[2]. A
                // null rank makes the lifted comparison false. That case returns false, as does an
                // empty list or a rank at or past its end.
                if(RenleLixCloudService.CurrentSession.SessionConfiguration.ATCControllerRules.Any() &&
                   RenleLixCloudService.CurrentUserInfo.ATCRank < RenleLixCloudService.CurrentSession.SessionConfiguration.ATCControllerRules.Count)
                    return RenleLixCloudService.CurrentSession.SessionConfiguration.ATCControllerRules[RenleLixCloudService.CurrentUserInfo.ATCRank ?? 0].CanHardGhost;
                else
                    return false;
            }
        }

        public override bool CanSoftGhost
        {
            get 
            {
                // Same rule as CanHardGhost, with a null rank also checked explicitly before the
                // list is indexed.
                if (RenleLixCloudService.CurrentUserInfo.ATCRank != null &&
                    RenleLixCloudService.CurrentSession.SessionConfiguration.ATCControllerRules.Any() &&
                    RenleLixCloudService.CurrentUserInfo.ATCRank < RenleLixCloudService.CurrentSession.SessionConfiguration.ATCControllerRules.Count)
                    return RenleLixCloudService.CurrentSession.SessionConfiguration.ATCControllerRules[RenleLixCloudService.CurrentUserInfo.ATCRank ?? 0].CanSoftGhost;
                else
                    return false;
            }
        }
    }
}
