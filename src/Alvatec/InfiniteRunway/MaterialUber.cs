/*
 * Describes an uber-effect material and a sort key for it. ComputeTextureKey packs the material's
 * four texture handle indices into one long. UberKey compares keys field by field, so sorting a
 * list of them puts keys with equal features next to each other, then orders by textures,
 * primitive and distance.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics; using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using System.Reflection.Emit;using System.Reflection;
using Microsoft.Xna.Framework.Audio;

namespace Alvatec.InfiniteRunway
{
    public struct UberEffectMaterial
    {
        public PartType Type;
        public GraphicsResourceHandle Albedo;
        public GraphicsResourceHandle Emissive;
        public GraphicsResourceHandle GlossOcclusionMetal;
        public GraphicsResourceHandle Normal;
        public Vector4 AlbedoColor;
        public Vector4 GlossOcclusionMetalFactor;
        public Vector4 ReflectanceFactor;
        public Vector4 EmissiveColor;
        public Vector2 TextureScale;
        public Vector2 TextureOffset;
        public byte EnableEmissive;
        public byte ManualEmissive;
        public byte wrap;
        public byte isIstrument;
        /// <summary>
        /// Albedo takes bits 0–15, Emissive 16–31, GlossOcclusionMetal 32–47 and Normal 48–63. For
        /// example, Albedo 1 and Emissive 2 with the others 0 give 1 | (2 &lt;&lt; 16) = 131073.
        /// Slots stay separate only while each index fits in 16 bits.
        /// </summary>
        public long ComputeTextureKey()
        {
            return Albedo.Index | (((long)Emissive.Index) << 16) | (((long)GlossOcclusionMetal.Index) << 32) | (((long)Normal.Index) << 48);
        }
    }

    public struct UberKey : IComparable<UberKey>
    {
        public int index;
        public long features;
        public long textures;
        public long primitive;
        public long distance;
        // 0 equal 1 greater -1 less
        public int CompareTo(UberKey b)
        {
            var compareFeatures = features.CompareTo(b.features);
            if (compareFeatures != 0)
            {
                return compareFeatures;
            }
            var compareTextures = textures.CompareTo(b.textures);
            if (compareTextures != 0)
            {
                return compareTextures;
            }
            var comparePrimitive = primitive.CompareTo(b.primitive);
            if(comparePrimitive != 0)
            {
                return comparePrimitive;
            }
            return distance.CompareTo(b.distance);
        }
    }

}
