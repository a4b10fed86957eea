using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Fog and scattering values that saved data can set through DataContract members. Every
    /// property is write-only, so no value can be read back through this type.
    /// </summary>
    [DataContract]
    public class FogConfiguration
    {
        [DataMember]
        public float GroundFogAltitude
        {
            set
            {
            }
        }

        [DataMember]
        public float GroundFogAltitudeFalloff
        {
            set
            {
            }
        }

        [DataMember]
        public float GroundFogDistanceFalloff
        {
            set
            {
            }
        }

        [DataMember]
        public float GroundFogHeightFalloff
        {
            set
            {
            }
        }

        [DataMember]
        public float SkyThickness
        {
            set
            {
            }
        }

        /// <summary>
        /// MieForwardLobeWidth is also declared on CoefficientConfiguration under the same member
        /// name.
        /// </summary>
        [DataMember]
        public float MieForwardLobeWidth
        {
            set
            {
            }
        }

        [DataMember]
        public float LinSkyVisibility
        {
            set
            {
            }
        }

        [DataMember]
        public float LinThickness
        {
            set
            {
            }
        }

        [DataMember]
        public float LinFalloff
        {
            set
            {
            }
        }

        [DataMember]
        public float ExpSkyVisibility
        {
            set
            {
            }
        }

        [DataMember]
        public float ExpThickness
        {
            set
            {
            }
        }

        [DataMember]
        public float ExpFalloff
        {
            set
            {
            }
        }

        [DataMember]
        public float HeightSkyVisibility
        {
            set
            {
            }
        }

        [DataMember]
        public float HeightThickness
        {
            set
            {
            }
        }

        [DataMember]
        public float HeightFalloff
        {
            set
            {
            }
        }

        [DataMember]
        public float HeightAltitudeThickness
        {
            set
            {
            }
        }

        [DataMember]
        public float GroundFalloff
        {
            set
            {
            }
        }

        [DataMember]
        public float GroundThickness
        {
            set
            {
            }
        }

        [DataMember]
        public float GroundAltitudeThickness
        {
            set
            {
            }
        }

        /// <summary>
        /// Private fields, one per property, named the same as the property with a lowercase first
        /// letter.
        /// </summary>
        private float groundFogAltitude;
        private float groundFogAltitudeFalloff;
        private float groundFogDistanceFalloff;
        private float groundFogHeightFalloff;
        private float skyThickness;
        private float mieForwardLobeWidth;
        private float linSkyVisibility;
        private float linThickness;
        private float linFalloff;
        private float expSkyVisibility;
        private float expThickness;
        private float expFalloff;
        private float heightSkyVisibility;
        private float heightThickness;
        private float heightFalloff;
        private float heightAltitudeThickness;
        private float groundFalloff;
        private float groundThickness;
        private float groundAltitudeThickness;
    }

    /// <summary>
    /// Contract holding only the Mie forward lobe width. It is write-only like the members of
    /// FogConfiguration.
    /// </summary>
    [DataContract]
    public class CoefficientConfiguration
    {
        [DataMember]
        public float MieForwardLobeWidth
        {
            set
            {
            }
        }

        private float mieForwardLobeWidth;
    }
}
