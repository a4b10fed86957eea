/*
 * Static helpers that turn aviation data into ATC types. ToATCAirportDefinition copies an
 * airport's code, id, names, location and elevation, and builds one ATCRunway per runway from the
 * two ends of that runway. ToEntityType maps each frequency type to the matching controller type,
 * and any value it does not list becomes Unknown.
 */
using System.Collections.Generic;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    static class ATCUtils
    {
        static Dictionary<char, string> letters;

		public static void DumpMessageOptions(MessageBase msg)
		{
		}

		static void DumpMessageOptionsInternal(List<MessageOption> list, int level)
		{
		}

		/// <summary>
		/// The airport as the ATC messages read it: its code, names, place and runway ends.
		/// </summary>
		public static ATCAirportDefinition ToATCAirportDefinition(AirportDefinition airport)
		{
			// The airport's Name fills SynthesizedName, while CapitalizedName is copied under the
			// same name.
			var definition = new ATCAirportDefinition { ICAO = airport.ICAO, Id = airport.Id, Location = airport.Location, CapitalizedName = airport.CapitalizedName, SynthesizedName = airport.Name, ElevationInFeet = airport.ElevationInFeet };
			foreach (var runway in airport.Runways)
			{
				// An end counts as ILS-equipped when it has a localizer. Each runway's Airport
				// points back to the definition being built, so a runway can reach its airport and
				// the airport lists its runways.
				definition.Runways.Add(new ATCRunway
				{
					LowEndIdentifier = runway.LowEnd.Identifier, HighEndIdentifier = runway.HighEnd.Identifier,
					LowEndHeading = runway.LowEnd.Heading, HighEndHeading = runway.HighEnd.Heading,
					LowEndILS = runway.LowEnd.Localizer != null, HighEndILS = runway.HighEnd.Localizer != null,
					Airport = definition
				});
			}
			return definition;
		}

		/// <summary>
		/// The controller a frequency of the aviation data stands for; navaid frequencies have none.
		/// </summary>
		public static ATCEntityType ToEntityType(FrequencyType type)
		{
			switch (type)
			{
				case FrequencyType.Recorded: return ATCEntityType.Recorded;
				case FrequencyType.Unicom: return ATCEntityType.Unicom;
				// ClearanceDelivery is the one case whose target has a different name, Clearance.
				case FrequencyType.ClearanceDelivery: return ATCEntityType.Clearance;
				case FrequencyType.Ground: return ATCEntityType.Ground;
				case FrequencyType.Tower: return ATCEntityType.Tower;
				case FrequencyType.Approach: return ATCEntityType.Approach;
				case FrequencyType.Departure: return ATCEntityType.Departure;
				case FrequencyType.Unused: return ATCEntityType.Unused;
				// Any FrequencyType value not listed above falls here, so callers must handle
				// Unknown.
				default: return ATCEntityType.Unknown;
			}
		}
    }
}
