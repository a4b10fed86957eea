/*
 * Holds weather values for one latitude/longitude position as a data contract: wind components,
 * temperature and their MinMax companions, turbulence ratio, humidity, dew point, surface
 * readings, and wind velocity and heading; each property is set-only and writes its own backing
 * field.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class WeatherDataPoint
    {
        /// <summary>
        /// Coordinates are double while the weather quantities are float, except windVelocity and
        /// windHeading, which are also double.
        /// </summary>
        private double latitude;
        private double longitude;
        private float windU;
        private float windV;
        private float temperature;
        private float windVMinMax;
        private float windUMinMax;
        private float temperatureMinMax;
        private float turbulenceRatio;
        private float humidity;
        private float dewpoint;
        private float surfaceTemperature;
        private float surfaceVisibility;
        private float surfaceDewpoint;
        private double windVelocity;
        private double windHeading;

        [DataMember]
        public double Latitude { set { latitude = value; } }

        [DataMember]
        public double Longitude { set { longitude = value; } }

        [DataMember]
        public float WindU { set { windU = value; } }

        [DataMember]
        public float WindV { set { windV = value; } }

        [DataMember]
        public float Temperature { set { temperature = value; } }

        [DataMember]
        public float WindVMinMax { set { windVMinMax = value; } }

        [DataMember]
        public float WindUMinMax { set { windUMinMax = value; } }

        [DataMember]
        public float TemperatureMinMax { set { temperatureMinMax = value; } }

        [DataMember]
        public float TurbulenceRatio { set { turbulenceRatio = value; } }

        [DataMember]
        public float Humidity { set { humidity = value; } }

        [DataMember]
        public float Dewpoint { set { dewpoint = value; } }

        [DataMember]
        public float SurfaceTemperature { set { surfaceTemperature = value; } }

        [DataMember]
        public float SurfaceVisibility { set { surfaceVisibility = value; } }

        [DataMember]
        public float SurfaceDewpoint { set { surfaceDewpoint = value; } }

        /// <summary>
        /// WindVelocity and WindHeading have no DataMember, so unlike the other fourteen properties
        /// they are left out of the contract under the opt-in rules; code can still set them
        /// directly.
        /// </summary>
        public double WindVelocity { set { windVelocity = value; } }

        public double WindHeading { set { windHeading = value; } }
    }
}
