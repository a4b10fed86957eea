/*
 * Contract for atmospheric state: temperature, pressure, humidity, density and density altitude,
 * wind and turbulence, sun and moon lighting, sky color and visibility. Most values have setters
 * as well as getters, and wind can also be sampled at a given world position.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IAtmosphere
    {
        float CurrentTemperature { get; }

        float ActualPressure { get; set; }
        float ActualVaporPressure { get; set; }
        float AirDensity { get; set; }               // rho
        /// <summary>
        /// Read-only, unlike the settable AirDensity beside it.
        /// </summary>
        float AirDensitySlugsPerCubicFt { get; }
        float DensityAltitudeFeet { get; set; }            // DaFeet
        float DensityAltitudeMeter { get; set; }           // DaMeter
        float DewPoint { get; set; }                 // Td
        float HorsePower { get; set; }
        float Pressure { get; set; }
        float RelativeAirDensity { get; set; }             // sigma
        float RelativeHumidity { get; set; }               // phi

        /// <summary>
        /// Settable, unlike the read-only CurrentTemperature.
        /// </summary>
        float GroundLevelTemperature { get; set; }

        bool IsNight { get; }

        float WindDirection { get; set; }
        float WindSpeed { get; set; }
        float GustSpeed { get; set; }

        Vector3 Wind { get; set; }

        float TurbulenceFactor { get; set; }

        Vector3 SunDirection { get; set; }
        Color SunColor { get; set; }

        Color MoonColor { get; set; }

        Color AtmosphereColor { get; set; }

        double SunZenithAngle { get; set; }
        
        double SunAzimuth { get; set; }

        float Visibility { get; set; }

        /// <summary>
        /// The result is written into outVector, which the caller supplies by ref.
        /// </summary>
        void GetWind(ref Vector3 position, ref Vector3 outVector);

        /// <summary>
        /// Takes wind speed, gust speed and turbulence factor as explicit arguments.
        /// </summary>
        void GetWind(ref Vector3 position, ref Vector3 outVector, float windSpeed, float gustSpeed, float turbulenceFactor);

        /// <summary>
        /// Takes a temperature together with the altitude it applies to.
        /// </summary>
        void SetTemperature(float temperature, float altitude);
    }
}
