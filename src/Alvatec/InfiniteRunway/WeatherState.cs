/*
 * Weather settings for a situation: visibility, wind, gusts, temperatures, turbulence, dew point,
 * and arrays of cloud and weather layers. Both a data contract and protobuf write the scalar
 * values, under protobuf tags 1 to 8. The layer arrays and Debug have no serializer attributes and
 * are not stored. Each setter writes its field only when the value changes.
 */
using ProtoBuf;
using System;
using System.Runtime.Serialization;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
namespace Alvatec.InfiniteRunway
{
    [DataContract]
    [ProtoContract]
    public partial class WeatherState
    {
        private float visibility;

        private float windDirection;

        private float windVelocity;

        private float gustVelocity;

        private float temperature;

        /// <summary>
        /// A new WeatherState starts with turbulence factor 15, dew point 0.3 and surface
        /// temperature 30 rather than zero. It also starts with empty layer arrays, so code given a
        /// fresh state can loop over them without a null check, but the setters accept null.
        /// </summary>
        private float turbulenceFactor = 15f;

        private float dewPoint = 0.3f;

        private float surfaceTemperature = 30f;

        private CloudLayer[] cloudLayers = new CloudLayer[0];

        private WeatherLayer[] weatherLayers = new WeatherLayer[0];

        /// <summary>
        /// The flight shows its debug information with this weather.
        /// </summary>
        public bool Debug { get; set; }

        [DataMember]
        [ProtoMember(1)]
        public float Visibility
        {
            get { return this.visibility; }
            set
            {
                // float.Equals counts NaN as equal to NaN, unlike !=, so setting NaN over NaN
                // leaves the field untouched. The stored value ends up the same either way.
                if (!this.visibility.Equals(value))
                {
                    this.visibility = value;
                }
            }
        }

        [DataMember]
        [ProtoMember(2)]
        public float WindDirection
        {
            get { return this.windDirection; }
            set
            {
                if (!this.windDirection.Equals(value))
                {
                    this.windDirection = value;
                }
            }
        }

        [DataMember]
        [ProtoMember(3)]
        public float WindVelocity
        {
            get { return this.windVelocity; }
            set
            {
                if (!this.windVelocity.Equals(value))
                {
                    this.windVelocity = value;
                }
            }
        }

        [DataMember]
        [ProtoMember(4)]
        public float GustVelocity
        {
            get { return this.gustVelocity; }
            set
            {
                if (!this.gustVelocity.Equals(value))
                {
                    this.gustVelocity = value;
                }
            }
        }

        [DataMember]
        [ProtoMember(5)]
        public float Temperature
        {
            get { return this.temperature; }
            set
            {
                if (!this.temperature.Equals(value))
                {
                    this.temperature = value;
                }
            }
        }

        [DataMember]
        [ProtoMember(6)]
        public float TurbulenceFactor
        {
            get { return this.turbulenceFactor; }
            set
            {
                if (!this.turbulenceFactor.Equals(value))
                {
                    this.turbulenceFactor = value;
                }
            }
        }

        [DataMember]
        [ProtoMember(7)]
        public float DewPoint
        {
            get { return this.dewPoint; }
            set
            {
                if (!this.dewPoint.Equals(value))
                {
                    this.dewPoint = value;
                }
            }
        }

        [DataMember]
        [ProtoMember(8)]
        public float SurfaceTemperature
        {
            get { return this.surfaceTemperature; }
            set
            {
                if (!this.surfaceTemperature.Equals(value))
                {
                    this.surfaceTemperature = value;
                }
            }
        }

        /// <summary>
        /// Layer arrays are compared by reference. The setter stores the caller's array, so later
        /// changes to its elements show here, and assigning the same array again does nothing.
        /// </summary>
        public CloudLayer[] CloudLayers
        {
            get { return this.cloudLayers; }
            set
            {
                if (this.cloudLayers != value)
                {
                    this.cloudLayers = value;
                }
            }
        }

        public WeatherLayer[] WeatherLayers
        {
            get { return this.weatherLayers; }
            set
            {
                if (this.weatherLayers != value)
                {
                    this.weatherLayers = value;
                }
            }
        }

        public WeatherState()
        {
        }
    }
}
