/*
 * Describes shader feature switches: each enum lists the options of one feature. EffectFeatureData
 * turns such an enum into parallel arrays of option names, define strings and numeric values.
 * EffectFeature pairs a feature name with that data and with a BitVector64 section.
 */
using System;

namespace Alvatec.Framework
{
    public struct EffectFeature
    {
        public enum Aerial
        {
            Off,
            On
        }

        public enum Atmosphere
        {
            Off,

            HighInside,
            HighOutside
        }

        public enum Bool
        {
            Off,
            On
        }

        public enum Debug
        {
            Debug_0, Debug_1, Debug_2
        }

        public enum Clouds
        {
            Off,

            In,
            Out
        }

        public enum Depth
        {
            Linear,

            Vertex,
            Pixel,
            LogarithmicPixelOffset,
        }

        public enum DepthOutput
        {
            Off,
            On
        }

        public enum Fog
        {
            Off,
            
            GroundIn,
            GroundOut,
            Exponential2
        }

        public enum Output
        {
            Depth,

            DepthClear,
            Alpha,
            Alpha_DepthTest,

            // Outputs the renderer's callers select.
            Albedo,
            Emissive,
            Decal,
            AdditiveSmoke,
            ColorPBR,
            ColorEmissiveAlpha
        }

        /// <summary>
        /// Members are numbered by position, so adding one before Atmosphere changes the values the
        /// comments below require.
        /// </summary>
        public enum PostEffectPass
        {
            Depth,

            Edge, // Must be 1
            Stencil, // must be 2
            
            Atmosphere, // must be 3

            Copy,
            Full,
            FXAA,
            Through,
            Skybox,
            Thumbnail
        }

        public enum PostEffectQuality
        {
            Low,
            Medium,
            High
        }

        public enum Precision
        {
            Low,
            Med,
            High
        }

        public enum PsVersion
        {
            ps_2_0,
            ps_3_0
        }

        public enum Quality
        {
            Low,
            Med,
            High
        }

        public enum VsVersion
        {
            vs_2_0,
            vs_3_0
        }

        public string name;
        public EffectFeatureData data;
        /// <summary>
        /// Both of these start at default values in the constructor: a new section and feature set
        /// to false.
        /// </summary>
        public BitVector64.Section section;
        public bool feature;

        public EffectFeature(string name, EffectFeatureData data)
        {
            this.name = name;
            this.data = data;
            this.section = new BitVector64.Section();
            this.feature = false;
        }

        /// <summary>
        /// T is expected to be one of the enums above, and one define string is needed for each of
        /// its members.
        /// </summary>
        public static EffectFeature New<T>(string name, params string[] defines)
        {
            return new EffectFeature(name, EffectFeatureData.New<T>(defines));
        }
    }

    public class EffectFeatureData
    {
        public Type Type;
        public int count;
        public string[] Labels;
        public string[] Defines;
        public string[] Values;

        /// <summary>
        /// type must be an enum, because GetEnumNames throws ArgumentException for any other type.
        /// </summary>
        public EffectFeatureData(Type type, string[] defines)
        {
            this.Type = type;
            this.Defines = defines;
            // Names and values come back in the same order, so Labels[i], Values[i] and Defines[i]
            // describe the same option; for Fog, Labels are Off, GroundIn, GroundOut and
            // Exponential2, and Values run from "0" to "3".
            this.Labels = type.GetEnumNames();
            this.count = Labels.Length;
            this.Values = new string[count];

            var values = type.GetEnumValues();
            for (int i = 0; i < count; i++)
            {
                // Each value is stored as its integer text, so Depth.Pixel becomes "2".
                Values[i] = ((int)values.GetValue(i)).ToString();
            }

            // Labels and Values are built with length count, so only a Defines array of the wrong
            // length can trip this check; Fog with three defines instead of four throws
            // InvalidOperationException.
            if (count != Labels.Length || count != Defines.Length || count != Values.Length)
            {
                throw new InvalidOperationException();
            }
        }

        public static EffectFeatureData New<T>(params string[] defines)
        {
            return new EffectFeatureData(typeof(T), defines);
        }
    }
}
