/*
 * Builds per-shader feature declarations. Each instance registers its Parameters list in the
 * static Effects dictionary under a unique name. Its AddFeature calls then allocate BitVector64
 * sections one after another, each created from the previous one, and record the feature that owns
 * each section. Shared static features such as Fog or Depth are built once here and added to
 * several declarations. Name turns a finished key into a string made of t_ followed by the key's
 * data.
 */
using System.Collections.Generic;
using System.Text;

namespace Alvatec.Framework
{
    public class EffectFeatureCollection
    {
        /// <summary>
        /// Maps a declaration name to that declaration's Parameters list itself, so features
        /// registered after construction also show up through this dictionary.
        /// </summary>
        public static Dictionary<string, List<EffectFeature>> Effects = new Dictionary<string, List<EffectFeature>>();

        public static EffectFeatureData Boolean = EffectFeatureData.New<EffectFeature.Bool>("OFF", "ON");
        public static EffectFeature Precision = EffectFeature.New<EffectFeature.Precision>("x_Precision", "LOW_P", "MEDIUM_P", "HIGH_P");
        public static EffectFeature Fog = EffectFeature.New<EffectFeature.Fog>("x_Fog", "FOG_OFF", "FOG_GRD_IN", "FOG_GRD_OUT", "FOG_EXP2");
        public static EffectFeature Clouds = EffectFeature.New<EffectFeature.Clouds>("x_Clouds", "CLOUDS_OFF", "CLOUDS_IN", "CLOUDS_OUT");
        public static EffectFeature Depth = EffectFeature.New<EffectFeature.Depth>("x_Depth", "DEPTH_LIN", "DEPTH_LOG", "DEPTH_LOG_PIXEL", "DEPTH_LOG_PIXEL_OFFSET");
        public static EffectFeature Atmosphere = EffectFeature.New<EffectFeature.Atmosphere>("x_Atmosphere", "ATM_OFF", "ATM_HIGH_IN", "ATM_HIGH_OUT");
        public static EffectFeature Output = EffectFeature.New<EffectFeature.Output>("x_Output", "OUT_DEPTH", "OUT_DEPTH_CLEAR", "OUT_ALPHA", "OUT_ALPHA_DEPTH_TEST", "OUT_ALBEDO", "OUT_EMISSIVE", "OUT_DECAL", "OUT_ADDITIVE_SMOKE", "OUT_COLOR_PBR", "OUT_COLOR_EMISSIVE_ALPHA");
        public static EffectFeature Quality = EffectFeature.New<EffectFeature.Quality>("x_Quality", "QUALITY_LOW", "QUALITY_MED", "QUALITY_HIGH");
        public static EffectFeature Aerial = EffectFeature.New<EffectFeature.Aerial>("x_Aerial", "AERIAL_OFF", "AERIAL_ON");
        public static EffectFeature DepthOutput = EffectFeature.New<EffectFeature.DepthOutput>("x_DepthOutput", "DEPTH_OUT_OFF", "DEPTH_OUT_ON");
        public static EffectFeature Debug = EffectFeature.New<EffectFeature.Debug>("x_Debug", "DEBUG_0", "DEBUG_1", "DEBUG_2");

        /// <summary>
        /// Sections in allocation order; the slot at count - 1 is the one the next section is
        /// created from.
        /// </summary>
        BitVector64.Section[] features = new BitVector64.Section[64];
        public List<EffectFeature> Parameters = new List<EffectFeature>();

        /// <summary>
        /// Number of sections allocated so far, which is not the same as Parameters.Count.
        /// </summary>
        private int count = 0;
        private string name;

        StringBuilder stringBuilder = new StringBuilder();

        public static void Touch() { }

        public EffectFeatureCollection(string name)
        {
            this.name = name;
            
            // A second declaration with the same name throws, so each name can be constructed only
            // once per process; the name field is already set when this throws.
            if (Effects.ContainsKey(name))
                throw new System.InvalidProgramException("Duplicate effect declaration : " + name);

            Effects[name] = Parameters;
        }

        public BitVector64.Section AddFeature<T>(string name, params string[] defines)
        {
            return AddFeature(name, new EffectFeatureData(typeof(T), defines));
        }

        public BitVector64.Section AddFeature(string name, EffectFeatureData data)
        {
            return AddFeature(new EffectFeature(name, data));
        }

        public BitVector64.Section AddFeature(EffectFeature feature)
        {
            // The feature must carry data whose Type is an enum, and its section is sized from
            // data.count.
            if (feature.data == null)
                throw new System.InvalidOperationException();

            var type = feature.data.Type;

            if (type == null || type.IsEnum == false)
                throw new System.InvalidOperationException();

            var section = AddFeature((short)feature.data.count);

            // A shared feature added to several declarations has its section overwritten each
            // time, so it keeps the section from the last declaration that added it.
            feature.section = section;
            feature.feature = true;

            RegFeature(feature);

            return section;
        }

        /// <summary>
        /// Allocates a section without registering any feature in Parameters, as the Uber
        /// declaration does for its 256-value layer section.
        /// </summary>
        public BitVector64.Section AddFeature(short maxValue)
        {
            var section = count > 0 ? BitVector64.CreateSection((int)maxValue, features[count - 1]) : BitVector64.CreateSection((int)maxValue);

            features[count] = section;
            count++;

            return section;
        }

        public void RegFeature(EffectFeature feature)
        {
            // Parameters can also hold features registered with no section, so its count can
            // differ from count; the limit checked here is the 64 slots of features.
            if (Parameters.Count >= features.Length)
                throw new System.InvalidOperationException("You reached the maximum number of parameters");
            
            Parameters.Add(feature);
        }

        /// <summary>
        /// Example: a key whose Data is 42 gives t_42.
        /// </summary>
        public static string Name(BitVector64 key)
        {
            return string.Format("t_{0}", key.Data);
        }
    }

}
