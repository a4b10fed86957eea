/*
 * Two data-contract classes of plain float settings for fog and scattering. FogConfiguration
 * carries four ground-fog values, a sky thickness, a Mie forward lobe width and four families
 * named Lin, Exp, Height and Ground, each with its own thickness and falloff terms.
 * CoefficientConfiguration carries the lobe width alone. Nothing validates the values: negatives,
 * zero and NaN are stored and returned as given, and each property maps to exactly one field.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Fog and scattering values that saved data can set through DataContract members. Every
    /// property stores its value in its private field and reads it back from there.
    /// </summary>
    [DataContract]
    public class FogConfiguration
    {
        /// <summary>
        /// Data-contract members take the property name unless DataMember sets a Name, so renaming
        /// a property here stops saved values under the old name from loading into it.
        /// </summary>
        [DataMember]
        public float GroundFogAltitude
        {
            get { return groundFogAltitude; }
            set
            {
                groundFogAltitude = value;
            }
        }

        /// <summary>
        /// The three ground-fog falloff values follow, each set independently of the altitude
        /// above.
        /// </summary>
        [DataMember]
        public float GroundFogAltitudeFalloff
        {
            get { return groundFogAltitudeFalloff; }
            set
            {
                groundFogAltitudeFalloff = value;
            }
        }

        [DataMember]
        public float GroundFogDistanceFalloff
        {
            get { return groundFogDistanceFalloff; }
            set
            {
                groundFogDistanceFalloff = value;
            }
        }

        [DataMember]
        public float GroundFogHeightFalloff
        {
            get { return groundFogHeightFalloff; }
            set
            {
                groundFogHeightFalloff = value;
            }
        }

        /// <summary>
        /// SkyThickness stands alone; each family below has its own thickness.
        /// </summary>
        [DataMember]
        public float SkyThickness
        {
            get { return skyThickness; }
            set
            {
                skyThickness = value;
            }
        }

        /// <summary>
        /// MieForwardLobeWidth is also declared on CoefficientConfiguration under the same member
        /// name.
        /// </summary>
        [DataMember]
        public float MieForwardLobeWidth
        {
            get { return mieForwardLobeWidth; }
            set
            {
                mieForwardLobeWidth = value;
            }
        }

        /// <summary>
        /// Lin, Exp and Height each begin with a SkyVisibility, Thickness and Falloff triple of the
        /// same shape.
        /// </summary>
        [DataMember]
        public float LinSkyVisibility
        {
            get { return linSkyVisibility; }
            set
            {
                linSkyVisibility = value;
            }
        }

        [DataMember]
        public float LinThickness
        {
            get { return linThickness; }
            set
            {
                linThickness = value;
            }
        }

        [DataMember]
        public float LinFalloff
        {
            get { return linFalloff; }
            set
            {
                linFalloff = value;
            }
        }

        [DataMember]
        public float ExpSkyVisibility
        {
            get { return expSkyVisibility; }
            set
            {
                expSkyVisibility = value;
            }
        }

        [DataMember]
        public float ExpThickness
        {
            get { return expThickness; }
            set
            {
                expThickness = value;
            }
        }

        [DataMember]
        public float ExpFalloff
        {
            get { return expFalloff; }
            set
            {
                expFalloff = value;
            }
        }

        [DataMember]
        public float HeightSkyVisibility
        {
            get { return heightSkyVisibility; }
            set
            {
                heightSkyVisibility = value;
            }
        }

        [DataMember]
        public float HeightThickness
        {
            get { return heightThickness; }
            set
            {
                heightThickness = value;
            }
        }

        [DataMember]
        public float HeightFalloff
        {
            get { return heightFalloff; }
            set
            {
                heightFalloff = value;
            }
        }

        /// <summary>
        /// Height ends with an AltitudeThickness term, which Lin and Exp lack; Ground has one too.
        /// </summary>
        [DataMember]
        public float HeightAltitudeThickness
        {
            get { return heightAltitudeThickness; }
            set
            {
                heightAltitudeThickness = value;
            }
        }

        /// <summary>
        /// The Ground family has Falloff, Thickness and AltitudeThickness but no SkyVisibility.
        /// </summary>
        [DataMember]
        public float GroundFalloff
        {
            get { return groundFalloff; }
            set
            {
                groundFalloff = value;
            }
        }

        [DataMember]
        public float GroundThickness
        {
            get { return groundThickness; }
            set
            {
                groundThickness = value;
            }
        }

        [DataMember]
        public float GroundAltitudeThickness
        {
            get { return groundAltitudeThickness; }
            set
            {
                groundAltitudeThickness = value;
            }
        }

        /// <summary>
        /// Private fields, one per property, named the same as the property with a lowercase first
        /// letter.
        /// </summary>
        private float groundFogAltitude;
        /// <summary>
        /// No field has an initializer, so a new instance reads 0 everywhere. Serialization goes
        /// through the properties, and DataContractSerializer does not run constructors, so a
        /// member absent from the data leaves its field at 0.
        /// </summary>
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
    /// Contract holding only the Mie forward lobe width.
    /// </summary>
    [DataContract]
    public class CoefficientConfiguration
    {
        /// <summary>
        /// Its storage is separate from FogConfiguration's, so setting one class's value leaves the
        /// other unchanged.
        /// </summary>
        [DataMember]
        public float MieForwardLobeWidth
        {
            get { return mieForwardLobeWidth; }
            set
            {
                mieForwardLobeWidth = value;
            }
        }

        private float mieForwardLobeWidth;
    }
}
