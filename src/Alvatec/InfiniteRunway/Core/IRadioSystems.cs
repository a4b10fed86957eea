/*
 * Radio state for one ADF, three COM radios and two NAV radios. Each COM and NAV radio has an
 * active frequency, a standby frequency and a name.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public interface IRadioSystems
    {
        /// <summary>
        /// The ADF has a single frequency with no standby, plus its ident, card radial and signal
        /// strength.
        /// </summary>
        int ADFFrequency { get; set; }
        string ADFIdent { get; set; }
        float ADFCardRadial { get; set; }
        float ADFSignalStength { get; set; }



        int COM1Frequency { get; set; }
        int COM1StandbyFrequency { get; set; }
        string COM1FrequencyName { get; set; }

        int COM2Frequency { get; set; }
        int COM2StandbyFrequency { get; set; }
        string COM2FrequencyName { get; set; }

        int COM3Frequency { get; set; }
        int COM3StandbyFrequency { get; set; }
        string COM3FrequencyName { get; set; }

        int NAV1Frequency { get; set; }
        int NAV1StandbyFrequency { get; set; }
        string NAV1FrequencyName { get; set; }

        /// <summary>
        /// NAV1 and NAV2 each carry a radial and a DME distance, which the COM radios do not have.
        /// </summary>
        float NAV1Radial { get; set; }
        float DME1Distance { get; set; }

        int NAV2Frequency { get; set; }
        int NAV2StandbyFrequency { get; set; }
        string NAV2FrequencyName { get; set; }

        float NAV2Radial { get; set; }
        float DME2Distance { get; set; }
    }
}
