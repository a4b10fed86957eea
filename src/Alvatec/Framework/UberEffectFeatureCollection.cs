/*
 * Defines three shader declarations, Uber.fxh, Sun.fxh and Post.fxh, and builds each one once. A
 * field initializer creates each static Declaration, which registers its name in
 * EffectFeatureCollection.Effects. The static constructor then adds features in a fixed order and
 * keeps the returned sections in static fields. An instance carries only a BitVector64 key, and
 * each typed property reads or writes one section of that key, so a filled-in key describes one
 * shader variant. The order of the AddFeature calls decides where each section sits, so reordering
 * them changes the keys, and the names built from them, for the same settings.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public struct UberEffectFeatureCollection
    {
        /// <summary>
        /// Static field initializers run before the static constructor body, so Declaration already
        /// exists when the constructor adds features to it.
        /// </summary>
        public static EffectFeatureCollection Declaration = new EffectFeatureCollection("Uber.fxh");
        static BitVector64.Section output;

        static BitVector64.Section layer;

        static BitVector64.Section debug;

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
        static BitVector64.Section atmosphere;
        static BitVector64.Section fog;
        static BitVector64.Section clouds;

        static BitVector64.Section up;

        static BitVector64.Section instanced;
        static BitVector64.Section nonUniformScale;
        
        /// <summary>
        /// Every property reads and writes this key through the static sections, which all
        /// instances share.
        /// </summary>
        BitVector64 key;
        public BitVector64 Key { get { return key; } }
        /// <summary>
        /// Replaces the whole key at once, with no check that each section holds a value its enum
        /// defines.
        /// </summary>
        public void SetKey(long data)
        {
            this.key.Data = data;
        }
        
        /// <summary>
        /// Calling this runs the static constructor, which registers Uber.fxh in Effects and builds
        /// its sections before any code reads them.
        /// </summary>
        public static void Touch() { }

        static UberEffectFeatureCollection()
        {
            // Precision is only registered in Parameters and gets no section here, so it takes no
            // bits of the key. layer is the reverse: a raw 256-value section with no Parameters
            // entry.
            Declaration.RegFeature(EffectFeatureCollection.Precision);
            layer = Declaration.AddFeature(256);
            // Shared features added here also get their own section field set to this
            // declaration's section, and another declaration adding the same feature overwrites
            // it; these static fields keep the section this struct uses.
            debug = Declaration.AddFeature(EffectFeatureCollection.Debug);
            output = Declaration.AddFeature(EffectFeatureCollection.Output);

            depth = Declaration.AddFeature(EffectFeatureCollection.Depth);
            atmosphere = Declaration.AddFeature(EffectFeatureCollection.Atmosphere);
            fog = Declaration.AddFeature(EffectFeatureCollection.Fog);
            clouds = Declaration.AddFeature(EffectFeatureCollection.Clouds);

            // Features specific to this declaration each pass their enum type and the define names
            // for its values.
            dirDiff = Declaration.AddFeature<UberEffectFeature.DirectDiffuse>("x_DirDiff", "DIR_DIFF_OFF", "DIR_DIFF_UNI", "DIR_DIFF_MAP");
            dirSpec = Declaration.AddFeature<UberEffectFeature.DirectSpecular>("x_DirSpec", "DIR_SPEC_OFF", "DIR_SPEC_UNI");
            ambDiff = Declaration.AddFeature<UberEffectFeature.AmbientDiffuse>("x_AmbDiff", "AMB_DIFF_OFF", "AMB_DIFF_UNI", "AMB_DIFF_UNI_HACK_TERRAIN_PAVEMENTS");
            ambSpec = Declaration.AddFeature<UberEffectFeature.AmbientSpecular>("x_AmbSpec", "AMB_SPEC_OFF", "AMB_SPEC_UNI", "AMB_SPEC_MAP");

            albedo = Declaration.AddFeature<UberEffectFeature.Albedo>("x_Albedo", "ALBEDO_OFF", "ALBEDO_UNI", "ALBEDO_MAP");
            emissive = Declaration.AddFeature<UberEffectFeature.Emissive>("x_Emissive", "EMISS_OFF", "EMISS_UNI", "EMISS_MAP", "EMISS_MAP_VERTEX");
            up = Declaration.AddFeature<UberEffectFeature.Up>("x_Up", "UP_OFF", "UP_UNIFORM", "UP_PIXEL");
            normal = Declaration.AddFeature<UberEffectFeature.Normal>("x_Normal", "NORMAL_OFF", "NORMAL_VERTEX", "NORMAL_PIXEL", "NORMAL_MAP", "NORMAL_NORMAL_MAP", "NORMAL_NORMAL_MAP_ROAD");
            metal = Declaration.AddFeature<UberEffectFeature.Metal>("x_Metal", "METAL_OFF", "METAL_UNI", "METAL_MAP");
            gloss = Declaration.AddFeature<UberEffectFeature.Gloss>("x_Gloss", "GLOSS_OFF", "GLOSS_UNI", "GLOSS_MAP");
            occlusion = Declaration.AddFeature<UberEffectFeature.Occlusion>("x_Occlusion", "OCCLU_OFF", "OCCLU_MAP");

            // Both flags reuse the two-valued Bool enum, each with its own define names.
            instanced = Declaration.AddFeature<EffectFeature.Bool>("x_Instanced", "INST_OFF", "INST_ON");
            nonUniformScale = Declaration.AddFeature<EffectFeature.Bool>("x_NonUniformScale", "NON_UNI_SCALE_OFF", "NON_UNI_SCALE_ON");
        }

        /// <summary>
        /// Clears the key through BitVector64.Clear so the instance can be filled with new
        /// settings.
        /// </summary>
        public void Clear()
        {
            key.Clear();
        }
        
        /// <summary>
        /// Layer is stored as its raw byte value, 0 to 255, matching the 256-value section
        /// allocated above.
        /// </summary>
        public byte Layer { get { return (byte)key[layer]; } set { key[layer] = value; } }
        /// <summary>
        /// Enum setters pass the enum's int value to the section unchanged, and getters cast the
        /// stored int back.
        /// </summary>
        public EffectFeature.Debug Debug { get { return (EffectFeature.Debug)key[debug]; } set { key[debug] = (int)value; } }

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

        public EffectFeature.Output Output { get { return (EffectFeature.Output)key[output]; } set { key[output] = (int)value; } }
        public EffectFeature.Depth Depth { get { return (EffectFeature.Depth)key[depth]; } set { key[depth] = (int)value; } }
        public EffectFeature.Atmosphere Atmosphere { get { return (EffectFeature.Atmosphere)key[atmosphere]; } set { key[atmosphere] = (int)value; } }
        public EffectFeature.Fog Fog { get { return (EffectFeature.Fog)key[fog]; } set { key[fog] = (int)value; } }
        public EffectFeature.Clouds Clouds { get { return (EffectFeature.Clouds)key[clouds]; } set { key[clouds] = (int)value; } }

        /// <summary>
        /// Any nonzero stored value reads as true; the setters write only 0 or 1.
        /// </summary>
        public bool Instanced { get { return key[instanced] != 0; } set { key[instanced] = value ? 1 : 0; } }
        public bool NonUniformScale { get { return key[nonUniformScale] != 0; } set { key[nonUniformScale] = value ? 1 : 0; } }
    }

    /// <summary>
    /// Has one section, for Atmosphere, beside the registered Precision, and no Clear or SetKey, so
    /// its key starts at the struct's default and changes only through Atmosphere.
    /// </summary>
    public struct SunEffectFeatureCollection
    {
        public static EffectFeatureCollection Declaration = new EffectFeatureCollection("Sun.fxh");
        static BitVector64.Section atmosphere;
        BitVector64 key;
        public BitVector64 Key { get { return key; } }

        /// <summary>
        /// As in the Uber declaration, calling this runs the static constructor and registers
        /// Sun.fxh.
        /// </summary>
        public static void Touch() { }

        static SunEffectFeatureCollection()
        {
            Declaration.RegFeature(EffectFeatureCollection.Precision);
            atmosphere = Declaration.AddFeature(EffectFeatureCollection.Atmosphere);
        }

        public EffectFeature.Atmosphere Atmosphere { get { return (EffectFeature.Atmosphere)key[atmosphere]; } set { key[atmosphere] = (int)value; } }
    }

    public struct PostEffectFeatureCollection
    {
        public static EffectFeatureCollection Declaration = new EffectFeatureCollection("Post.fxh");
        static BitVector64.Section pass;
        static BitVector64.Section quality;
        static BitVector64.Section fog;
        static BitVector64.Section clouds;
        static BitVector64.Section atmosphere;
        static BitVector64.Section depth;
        BitVector64 key;
        public BitVector64 Key { get { return key; } }

        public static void Touch() { }

        static PostEffectFeatureCollection()
        {
            Declaration.RegFeature(EffectFeatureCollection.Precision);
            // Pass is the only feature defined just for this declaration. The others are shared
            // features, and they get their own sections in this declaration's key.
            pass = Declaration.AddFeature<EffectFeature.PostEffectPass>("x_Pass", "PASS_DEPTH", "PASS_EDGE", "PASS_STENCIL", "PASS_ATMOSPHERE", "PASS_COPY", "PASS_FULL", "PASS_FXAA", "PASS_THROUGH", "PASS_SKYBOX", "PASS_THUMBNAIL");
            quality = Declaration.AddFeature(EffectFeatureCollection.Quality);

            fog = Declaration.AddFeature(EffectFeatureCollection.Fog);
            clouds = Declaration.AddFeature(EffectFeatureCollection.Clouds);

            atmosphere = Declaration.AddFeature(EffectFeatureCollection.Atmosphere);
            depth = Declaration.AddFeature(EffectFeatureCollection.Depth);
        }

        /// <summary>
        /// Clears the key through BitVector64.Clear, as in the Uber declaration.
        /// </summary>
        public void Clear()
        {
            key.Clear();
        }

        public EffectFeature.PostEffectPass Pass { get { return (EffectFeature.PostEffectPass)key[pass]; } set { key[pass] = (int)value; } }
        public EffectFeature.Quality Quality { get { return (EffectFeature.Quality)key[quality]; } set { key[quality] = (int)value; } }

        public EffectFeature.Fog Fog { get { return (EffectFeature.Fog)key[fog]; } set { key[fog] = (int)value; } }
        public EffectFeature.Clouds Clouds { get { return (EffectFeature.Clouds)key[clouds]; } set { key[clouds] = (int)value; } }

        public EffectFeature.Atmosphere Atmosphere { get { return (EffectFeature.Atmosphere)key[atmosphere]; } set { key[atmosphere] = (int)value; } }
        public EffectFeature.Depth Depth { get { return (EffectFeature.Depth)key[depth]; } set { key[depth] = (int)value; } }
    }
}
