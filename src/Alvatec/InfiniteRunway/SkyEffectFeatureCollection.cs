/*
 * Declares which shader features the sky include file exposes, and packs the chosen values into a
 * 64-bit key. The static constructor registers every feature once and keeps the key section each
 * one returns. The properties then read and write their enum values through those sections.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public struct SkyEffectFeatureCollection
    {
        public static EffectFeatureCollection Declaration;

        static BitVector64.Section fog;
        static BitVector64.Section atmosphere;
        static BitVector64.Section aerial;

        public BitVector64 Key { get { return key; } }
        BitVector64 key;

        /// <summary>
        /// Calling this empty method forces the static constructor to run, so Declaration is filled
        /// before anyone uses it.
        /// </summary>
        public static void Touch() { }
        static SkyEffectFeatureCollection()
        {
            Declaration = new EffectFeatureCollection("Sky.fxh");

            // Precision is registered but no section is kept for it, so this struct has no
            // property for it.
            Declaration.RegFeature(EffectFeatureCollection.Precision);

            fog = Declaration.AddFeature(EffectFeatureCollection.Fog);
            atmosphere = Declaration.AddFeature(EffectFeatureCollection.Atmosphere);
            aerial = Declaration.AddFeature(EffectFeatureCollection.Aerial);
        }

        /// <summary>
        /// Setters change only this struct's own key, so they must be called on the field itself,
        /// not on a copy.
        /// </summary>
        public EffectFeature.Fog Fog { get { return (EffectFeature.Fog)key[fog]; } set { key[fog] = (int)value; } }
        public EffectFeature.Atmosphere Atmosphere { get { return (EffectFeature.Atmosphere)key[atmosphere]; } set { key[atmosphere] = (int)value; } }
        public EffectFeature.Aerial Aerial { get { return (EffectFeature.Aerial)key[aerial]; } set { key[aerial] = (int)value; } }
    }
}
