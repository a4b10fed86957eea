/*
 * Declares the terrain include file's features and packs the chosen values into a 64-bit key. It
 * has the same fog, atmosphere and aerial features as the sky and sun collections, plus depth and
 * a boolean ocean switch. The static constructor creates all sections once, and every instance
 * shares them. The properties convert between the enums or bool and the section's integer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public struct TerrainEffectFeatureCollection
    {
        public static EffectFeatureCollection Declaration;

        static BitVector64.Section fog;
        static BitVector64.Section depth;
        static BitVector64.Section atmosphere;
        static BitVector64.Section aerial;
        static BitVector64.Section ocean;

        public BitVector64 Key { get { return key; } }
        BitVector64 key;

        static TerrainEffectFeatureCollection()
        {
            Declaration = new EffectFeatureCollection("TerrainNew.fxh");

            Declaration.RegFeature(EffectFeatureCollection.Precision);

            fog = Declaration.AddFeature(EffectFeatureCollection.Fog);
            depth = Declaration.AddFeature(EffectFeatureCollection.Depth);
            atmosphere = Declaration.AddFeature(EffectFeatureCollection.Atmosphere);
            aerial = Declaration.AddFeature(EffectFeatureCollection.Aerial);
            // Ocean uses a custom name with the shared Boolean option set instead of a predefined
            // feature.
            ocean = Declaration.AddFeature("x_Ocean", EffectFeatureCollection.Boolean);
        }

        /// <summary>
        /// Gives callers a way to run the static constructor on purpose, before Declaration is
        /// needed.
        /// </summary>
        public static void Touch() { }

        public EffectFeature.Fog Fog { get { return (EffectFeature.Fog)key[fog]; } set { key[fog] = (int)value; } }
        public EffectFeature.Depth Depth { get { return (EffectFeature.Depth)key[depth]; } set { key[depth] = (int)value; } }
        public EffectFeature.Aerial Aerial { get { return (EffectFeature.Aerial)key[aerial]; } set { key[aerial] = (int)value; } }
        public EffectFeature.Atmosphere Atmosphere { get { return (EffectFeature.Atmosphere)key[atmosphere]; } set { key[atmosphere] = (int)value; } }
        /// <summary>
        /// Reads true only when the section holds exactly 1; the setter only ever writes 1 or 0.
        /// </summary>
        public bool Ocean { get { return (int)key[ocean] == 1; } set { key[ocean] = value ? 1 : 0; } }
    }
}
