/*
 * Holds atmosphere rendering settings as a DataContract type. The members marked DataMember
 * (options, height scale, sun intensity, ground reflectance, exposure, fog and coefficients) are
 * the ones a DataContractSerializer writes, each read from its private field.
 */
namespace Alvatec.InfiniteRunway
{
    using System.Runtime.Serialization;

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

        public float Near { set {  } }
        /// <summary>
        /// Near and Far carry no DataMember attribute, so they stay out of serialized output; Far
        /// only stores its value in the field.
        /// </summary>
        public float Far { set { far = value; } }

        [DataMember()]
        public int Options { get { return options; } set {  } }

        [DataMember()]
        public float CamAtmHeightInvScale { get { return camAtmHeightInvScale; } set {  } }

        [DataMember()]
        public float SunIntensity { get { return sunIntensity; } set {  } }

        [DataMember()]
        public float GroundReflectance { get { return groundReflectance; } set {  } }

        [DataMember()]
        public float Exposure { get { return exposure; } set {  } }

        [DataMember()]
        public FogConfiguration fog { get { return fogConfiguration; } set {  } }

        [DataMember()]
        public CoefficientConfiguration coefficients { get { return coefficientConfiguration; } set {  } }
    }
}
