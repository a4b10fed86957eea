namespace Alvatec.InfiniteRunway
{
    using System.Runtime.Serialization;

    /// <summary>
    /// These setters drop their values, so a deserialized configuration keeps the field defaults
    /// apart from Far.
    /// </summary>
    [DataContract()]
    public class AtmosphereConfiguration
    {
        float far;
        int options;
        float camAtmHeightInvScale;
        float sunIntensity;
        float groundReflectance;
        float exposure;
        FogConfiguration fogConfiguration;
        CoefficientConfiguration coefficientConfiguration;

        /// <summary>
        /// Near has a setter only and stores nothing.
        /// </summary>
        public float Near { set {  } }
        public float Far { set { far = value; } }

        [DataMember()]
        public int Options { set {  } }

        [DataMember()]
        public float CamAtmHeightInvScale { set {  } }

        [DataMember()]
        public float SunIntensity { set {  } }

        [DataMember()]
        public float GroundReflectance { set {  } }

        [DataMember()]
        public float Exposure { set {  } }

        /// <summary>
        /// The members fog and coefficients are lowercase, and because no Name is given, their data
        /// contract names are lowercase too.
        /// </summary>
        [DataMember()]
        public FogConfiguration fog { set {  } }

        [DataMember()]
        public CoefficientConfiguration coefficients { set {  } }
    }
}
