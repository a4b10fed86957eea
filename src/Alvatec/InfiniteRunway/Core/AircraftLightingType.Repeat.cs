using System;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>Type of model lighting</summary>
    public enum AircraftLightingType
    {
        /// <summary>
        /// Values are implicit and follow declaration order; inserting a member renumbers every
        /// later one, including the model-specific groups below.
        /// </summary>
        NavLightAft,
        NavLightRight,
        NavLightLeft,
        Beacon,
        FastBeacon,
        Strobe,
        LandingLight,
        TaxiLight,
        LEDStrobe,
        LEDBeacon,

        /// <summary>Lighting specific to the 737/New Generation (NG) model</summary>
        Boeing737NGStrobe,
        Boeing737NGBeacon,
        Boeing737NGTailStrobe,

        /// <summary>Lighting specific to the A350 model</summary>
        A350Beacon,
        A350Strobe,
        A350TailStrobe,

        /// <summary>Lighting specific to the Boeing 777 model</summary>
        Boeing777Strobe,
        Boeing777Beacon,
    }
}
