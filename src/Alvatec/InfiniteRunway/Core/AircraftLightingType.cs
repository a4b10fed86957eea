/*
 * Light kinds on an aircraft. Generic lights come first, then groups for particular airframes,
 * then logo lights.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.Core
{
    public enum AircraftLightingType
    {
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

        Boeing737NGStrobe,
        Boeing737NGBeacon,
        Boeing737NGTailStrobe,

        A350Beacon,
        A350Strobe,
        A350TailStrobe,

        Boeing777Strobe,
        Boeing777Beacon,

        Boeing757Beacon,
        Boeing757Strobe,

        A330Strobe,
        A330TailStrobe,
        A330Beacon,

        /// <summary>
        /// Values follow declaration order, so inserting a member shifts every later one. LogoLeft
        /// is currently 23 and LogoRight is 24.
        /// </summary>
        LogoLeft,
        LogoRight,
    }
}
