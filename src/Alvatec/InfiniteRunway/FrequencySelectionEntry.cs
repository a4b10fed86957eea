/*
 * Defines list rows for radio frequencies. Each row's visible Text is set by whichever of
 * Frequency, Airport, FrequencyInfo or Name was assigned last, and each of these replaces any
 * earlier label. Active adds or strips a leading marker on that Text, so it has to be set after
 * the label. A centre subtype stores the airport names it covers, and an empty subtype shows a
 * plain label such as a no-GPS notice.
 */
using Alvatec.InfiniteRunway.ATC;
using System;

namespace Alvatec.InfiniteRunway
{
    public class ControlCenterFrequencySelectionEntry : FrequencySelectionEntry
    {
        private string cacheString = null;
        private string coveredAirports;

        /// <summary>
        /// Write-only. The names are stored in the field but never copied into Text.
        /// </summary>
        public string CoveredAirports
        {
            set
            {
                coveredAirports = value;
            }
        }
    }

    public partial class FrequencySelectionEntry : SelectionEntry
    {
        private Frequency frequency;
        private AirportDefinition airport;
        private bool active;
        private ATCFrequencyInfo frequencyInfo;

        public Frequency Frequency 
        {
            get { return frequency; }
            set 
            {
                frequency = value;
                // Replaces any label set before with the formatted frequency string.
                Text = frequency.ToFreqString();
            }
        }
        public AirportDefinition Airport
        {
            set 
            {
                airport = value;
                Text = airport.Name;
            }
        }
        public bool Active
        {
            get { return active; }
            set 
            {
                active = value;
                // The marker is put in front of the current Text, so Active must be set after the
                // label. Setting it again keeps a single marker, and setting it to false removes it.
                string marker = "üü¢ ";
                if (Text != null && Text.StartsWith(marker, StringComparison.Ordinal))
                {
                    Text = Text.Substring(marker.Length);
                }
                if (active)
                {
                    Text = marker + Text;
                }
            }
        }
        public Guid EntityID
        {
            get; set;
        }

        public ATCFrequencyInfo FrequencyInfo
        {
            set 
            { 
                frequencyInfo = value;
                // An AtcType containing CENTER sends the name to CoveredAirports and leaves Text
                // unchanged. The cast throws InvalidCastException unless this object is a
                // ControlCenterFrequencySelectionEntry, so CENTER info must only go to that
                // subtype.
                if (frequencyInfo.AtcType.Contains("CENTER"))
                {
                    ControlCenterFrequencySelectionEntry centerEntry = (ControlCenterFrequencySelectionEntry)this;
                    centerEntry.CoveredAirports = frequencyInfo.Name;
                }
                else
                {
                    Text = value.Name;
                }
            }
        }
    }

    public class EmptySelectionEntry : FrequencySelectionEntry
    {
        private string name;

        /// <summary>
        /// Sets Text directly to the given label, with no frequency and no active marker.
        /// </summary>
        public string Name 
        {
            set 
            {
                name = value;
                Text = name;
            }
        }
    }
}
