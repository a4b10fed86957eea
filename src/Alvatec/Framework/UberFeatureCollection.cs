/*
 * Packs the UBER shader's feature choices into one BitVector32 used as the technique key. The
 * static constructor declares eleven sections once, in a fixed order that sets both the bit
 * offsets and the order of values in technique names. Instances only read and write their own key
 * through the enum properties, and UberEffect passes that key to CommonEffect.
 */
using System.Collections.Specialized;

namespace Alvatec.Framework
{
    public struct UberFeatureCollection
    {
        /// <summary>
        /// Shared by every instance and by UberEffect to build technique names.
        /// </summary>
        public static readonly EffectFeatureDeclaration Declaration;

        private static readonly BitVector32.Section dirDiff;
        private static readonly BitVector32.Section dirSpec;
        private static readonly BitVector32.Section ambDiff;
        private static readonly BitVector32.Section ambSpec;
        private static readonly BitVector32.Section albedo;
        private static readonly BitVector32.Section emissive;
        private static readonly BitVector32.Section normal;
        private static readonly BitVector32.Section specular;
        private static readonly BitVector32.Section gloss;
        private static readonly BitVector32.Section occlusion;
        private static readonly BitVector32.Section fog;

        /// <summary>
        /// The default struct value has every section at 0, which is the Off member of each enum
        /// used here.
        /// </summary>
        private BitVector32 key;

        /// <summary>
        /// This order fixes the layout: dirDiff bits 0-2, dirSpec 3-5, ambDiff 6-8, ambSpec 9-11,
        /// albedo 12-14, emissive 15-16, normal 17-18, specular 19-20, gloss 21-22, occlusion
        /// 23-24, fog 25-27, using 28 of the 32 bits. Adding a feature here, or a member to an
        /// enum, can move later sections and change every key and name.
        /// </summary>
        static UberFeatureCollection()
        {
            Declaration = new EffectFeatureDeclaration("UBER");
            dirDiff = Declaration.AddFeature<EffectFeature.DirDiff>();
            dirSpec = Declaration.AddFeature<EffectFeature.DirSpec>();
            ambDiff = Declaration.AddFeature<EffectFeature.AmbDiff>();
            ambSpec = Declaration.AddFeature<EffectFeature.AmbSpec>();
            albedo = Declaration.AddFeature<EffectFeature.Albedo>();
            emissive = Declaration.AddFeature<EffectFeature.Emissive>();
            normal = Declaration.AddFeature<EffectFeature.Normal>();
            specular = Declaration.AddFeature<EffectFeature.Specular>();
            gloss = Declaration.AddFeature<EffectFeature.Gloss>();
            occlusion = Declaration.AddFeature<EffectFeature.Occlusion>();
            fog = Declaration.AddFeature<EffectFeature.Fog>();
        }

        /// <summary>
        /// Example: DirDiff Lambert (3), DirSpec Blinn (3) and Fog Linear (2), with the rest Off,
        /// give Data 3 + 3·8 + 2·2^25 = 67108891 and the name UBER_3_3_0_0_0_0_0_0_0_0_2_.
        /// </summary>
        public BitVector32 Key
        {
            get
            {
                return this.key;
            }
        }

        /// <summary>
        /// True when either direct term is a per-vertex variant; with both Off it is false, so
        /// PixelLighting reports true.
        /// </summary>
        public bool VertexLighting
        {
            get
            {
                return this.DirDiff == EffectFeature.DirDiff.LambertVertex || this.DirSpec == EffectFeature.DirSpec.BlinnVertex;
            }
        }

        public bool PixelLighting
        {
            get
            {
                return !this.VertexLighting;
            }
        }

        public EffectFeature.DirDiff DirDiff
        {
            get
            {
                // Casts the raw section value back to the enum; a section never set reads as its
                // first member.
                return (EffectFeature.DirDiff)this.key[dirDiff];
            }
            set
            {
                // Stores the enum's numeric value in its own section of the key.
                this.key[dirDiff] = (int)value;
            }
        }

        public EffectFeature.DirSpec DirSpec
        {
            get
            {
                return (EffectFeature.DirSpec)this.key[dirSpec];
            }
            set
            {
                this.key[dirSpec] = (int)value;
            }
        }

        /// <summary>
        /// Has no getter here; the value set goes into the key and shows up only through Key and
        /// the technique name.
        /// </summary>
        public EffectFeature.AmbDiff AmbDiff
        {
            set
            {
                this.key[ambDiff] = (int)value;
            }
        }

        public EffectFeature.AmbSpec AmbSpec
        {
            get
            {
                return (EffectFeature.AmbSpec)this.key[ambSpec];
            }
            set
            {
                this.key[ambSpec] = (int)value;
            }
        }

        public EffectFeature.Albedo Albedo
        {
            set
            {
                this.key[albedo] = (int)value;
            }
        }

        public EffectFeature.Emissive Emissive
        {
            get
            {
                return (EffectFeature.Emissive)this.key[emissive];
            }
            set
            {
                this.key[emissive] = (int)value;
            }
        }

        public EffectFeature.Normal Normal
        {
            set
            {
                this.key[normal] = (int)value;
            }
        }

        public EffectFeature.Specular Specular
        {
            set
            {
                this.key[specular] = (int)value;
            }
        }

        public EffectFeature.Gloss Gloss
        {
            set
            {
                this.key[gloss] = (int)value;
            }
        }

        public EffectFeature.Occlusion Occlusion
        {
            set
            {
                this.key[occlusion] = (int)value;
            }
        }

        public EffectFeature.Fog Fog
        {
            get
            {
                return (EffectFeature.Fog)this.key[fog];
            }
            set
            {
                this.key[fog] = (int)value;
            }
        }
    }
}
