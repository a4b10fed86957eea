/*
 * Declares the features of the general-purpose surface shader and packs one choice for each into a
 * 64-bit key. After the shared fog, depth, atmosphere and aerial features, it registers eleven
 * material and lighting features, each with its own enum and list of option names. The static
 * constructor runs once, and the section fields it fills are shared by all instances. The
 * properties read and write their enum values through those sections. VertexLighting is worked out
 * from Normal and has no section of its own.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public struct UberEffectFeatureCollection
    {
        public static EffectFeatureCollection Declaration;

        static BitVector64.Section fog;
        static BitVector64.Section dirDiff;
        static BitVector64.Section dirSpec;
        static BitVector64.Section ambDiff;
        static BitVector64.Section ambSpec;
        static BitVector64.Section albedo;
        static BitVector64.Section emissive;
        static BitVector64.Section normal;
        static BitVector64.Section metal;
        static BitVector64.Section gloss;
        static BitVector64.Section occlusion;
        static BitVector64.Section depth;
        static BitVector64.Section aerial;
        static BitVector64.Section atmosphere;
        static BitVector64.Section up;

        public BitVector64 Key { get { return key; } }
        BitVector64 key;

        /// <summary>
        /// Empty; calling it makes sure the static constructor has registered every feature before
        /// Declaration is used.
        /// </summary>
        public static void Touch() { }
        static UberEffectFeatureCollection()
        {
            Declaration = new EffectFeatureCollection("Uber.fxh");

            // Precision goes through RegFeature, so no section is stored for it and no property
            // exposes it.
            Declaration.RegFeature(EffectFeatureCollection.Precision);

            fog = Declaration.AddFeature(EffectFeatureCollection.Fog);
            depth = Declaration.AddFeature(EffectFeatureCollection.Depth);
            atmosphere = Declaration.AddFeature(EffectFeatureCollection.Atmosphere);
            aerial = Declaration.AddFeature(EffectFeatureCollection.Aerial);

            // Each call passes the enum type, a name and one option name per value. The counts run
            // from 2 (direct diffuse, occlusion) up to 6 (albedo).
            dirDiff = Declaration.AddFeature<UberEffectFeature.DirectDiffuse>("x_DirDiff", new string[] { "DIR_DIFF_OFF", "DIR_DIFF_LAMBERT" });
            dirSpec = Declaration.AddFeature<UberEffectFeature.DirectSpecular>("x_DirSpec", new string[] { "DIR_SPEC_OFF", "DIR_SPEC_BLINN" });
            ambDiff = Declaration.AddFeature<UberEffectFeature.AmbientDiffuse>("x_AmbDiff", new string[] { "AMB_DIFF_OFF", "AMB_DIFF_COL", "AMB_DIFF_HEMI" });
            ambSpec = Declaration.AddFeature<UberEffectFeature.AmbientSpecular>("x_AmbSpec", new string[] { "AMB_SPEC_OFF", "AMB_SPEC_COL", "AMB_SPEC_HEMI", "AMB_SPEC_CUBE", "AMB_SPEC_CUBE_GLOSS" });
            albedo = Declaration.AddFeature<UberEffectFeature.Albedo>("x_Albedo", new string[] { "ALBEDO_OFF", "ALBEDO_UNI", "ALBEDO_MAP", "ALBEDO_MAP_UNI", "ALBEDO_MAP_TX", "ALBEDO_MAP_DOT" });
            emissive = Declaration.AddFeature<UberEffectFeature.Emissive>("x_Emissive", new string[] { "EMISS_OFF", "EMISS_UNI", "EMISS_MAP", "EMISS_MAP_VERTEX" });
            // Sections are assigned in this constructor, not in field order, so up is added here
            // between emissive and normal even though its field is declared last.
            up = Declaration.AddFeature<UberEffectFeature.Up>("x_Up", new string[] { "UP_OFF", "UP_UNIFORM", "UP_VERTEX", "UP_PIXEL" });
            normal = Declaration.AddFeature<UberEffectFeature.Normal>("x_Normal", new string[] { "NORMAL_OFF", "NORMAL_UNIFORM", "NORMAL_VERTEX", "NORMAL_PIXEL", "NORMAL_MAP" });
            metal = Declaration.AddFeature<UberEffectFeature.Metal>("x_Metal", new string[] { "METAL_OFF", "METAL_UNI", "METAL_MAP" });
            gloss = Declaration.AddFeature<UberEffectFeature.Gloss>("x_Gloss", new string[] { "GLOSS_OFF", "GLOSS_UNI", "GLOSS_MAP" });
            occlusion = Declaration.AddFeature<UberEffectFeature.Occlusion>("x_Occlusion", new string[] { "OCCLU_OFF", "OCCLU_MAP" });
        }

        /// <summary>
        /// True only for Uniform and Vertex normals. Off, Pixel and Map give false; for example,
        /// NormalMap means per-pixel lighting.
        /// </summary>
        public bool VertexLighting { get { return Normal == UberEffectFeature.Normal.Uniform || Normal == UberEffectFeature.Normal.Vertex; } }

        /// <summary>
        /// Each setter casts the enum to int and stores it in this instance's key only. Changing a
        /// copy of the struct leaves the effect's key unchanged.
        /// </summary>
        public UberEffectFeature.DirectDiffuse DirectDiffuse { get { return (UberEffectFeature.DirectDiffuse)key[dirDiff]; } set { key[dirDiff] = (int)value; } }
        public UberEffectFeature.DirectSpecular DirectSpecular { get { return (UberEffectFeature.DirectSpecular)key[dirSpec]; } set { key[dirSpec] = (int)value; } }
        public UberEffectFeature.AmbientDiffuse AmbientDiffuse { get { return (UberEffectFeature.AmbientDiffuse)key[ambDiff]; } set { key[ambDiff] = (int)value; } }
        public UberEffectFeature.AmbientSpecular AmbientSpecular { get { return (UberEffectFeature.AmbientSpecular)key[ambSpec]; } set { key[ambSpec] = (int)value; } }
        public UberEffectFeature.Albedo Albedo { get { return (UberEffectFeature.Albedo)key[albedo]; } set { key[albedo] = (int)value; } }
        public UberEffectFeature.Emissive Emissive { get { return (UberEffectFeature.Emissive)key[emissive]; } set { key[emissive] = (int)value; } }
        public UberEffectFeature.Up Up { get { return (UberEffectFeature.Up)key[up]; } set { key[up] = (int)value; } }
        public UberEffectFeature.Normal Normal { get { return (UberEffectFeature.Normal)key[normal]; } set { key[normal] = (int)value; } }
        public UberEffectFeature.Metal Metal { get { return (UberEffectFeature.Metal)key[metal]; } set { key[metal] = (int)value; } }
        public UberEffectFeature.Gloss Gloss { get { return (UberEffectFeature.Gloss)key[gloss]; } set { key[gloss] = (int)value; } }
        public UberEffectFeature.Occlusion Occlusion { get { return (UberEffectFeature.Occlusion)key[occlusion]; } set { key[occlusion] = (int)value; } }

        /// <summary>
        /// These shared features use predefined declarations, and their properties work the same
        /// way as the material ones above.
        /// </summary>
        public EffectFeature.Fog Fog { get { return (EffectFeature.Fog)key[fog]; } set { key[fog] = (int)value; } }
        public EffectFeature.Depth Depth { get { return (EffectFeature.Depth)key[depth]; } set { key[depth] = (int)value; } }
        public EffectFeature.Aerial Aerial { get { return (EffectFeature.Aerial)key[aerial]; } set { key[aerial] = (int)value; } }
        public EffectFeature.Atmosphere Atmosphere { get { return (EffectFeature.Atmosphere)key[atmosphere]; } set { key[atmosphere] = (int)value; } }
    }
}
