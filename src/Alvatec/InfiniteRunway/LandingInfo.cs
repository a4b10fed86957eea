/*
 * Holds the recorded conditions of one landing: a timestamp, wind speed, crosswind component,
 * g-forces, the runway, a turbulence factor and preset wind and gust values. Each property is a
 * plain get and set over its own field, except Time, which is an auto-property. Each setter
 * carries NoInlining, so the JIT keeps every assignment as a separate call.
 */
using Alvatec.InfiniteRunway.Cloud;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ProtoBuf;
using System;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway {
    public class LandingInfo {
        private float windSpeed;
        private float crossWind;
        private float gForces;
        private Runway runway;
        private float turbulenceFactor;
        private float presetWind;
        private float presetGust;

        /// <summary>
        /// Until assigned, Time reads as default(DateTime).
        /// </summary>
        public DateTime Time {
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public float WindSpeed {
            get => windSpeed;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => windSpeed = value;
        }

        public float CrossWindComponent {
            get => crossWind;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => crossWind = value;
        }

        /// <summary>
        /// The setters do no range checks: any float, including NaN or a negative value, is stored
        /// as given.
        /// </summary>
        public float GForces {
            get => gForces;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => gForces = value;
        }

        public Runway Runway {
            get => runway;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => runway = value;
        }

        public float TurbulenceFactor {
            get => turbulenceFactor;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => turbulenceFactor = value;
        }

        public float PresetWind {
            get => presetWind;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => presetWind = value;
        }

        public float PresetGust {
            get => presetGust;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => presetGust = value;
        }
    }
}
