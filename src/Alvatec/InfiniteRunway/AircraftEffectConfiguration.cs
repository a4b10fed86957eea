/*
 * Plain data holder that groups the material inputs for one aircraft part, such as its feature
 * set, texture maps, tint, texture transform and emissive switches, with no behavior of its own.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public class AircraftEffectConfiguration
    {
        public PartType Type;

        public UberEffectFeatureCollection Features;

        public Texture2D Albedo;

        public Texture2D Emissive;

        public Texture2D GlossOcclusionMetal;

        public Texture2D Normal;

        public Vector4 AlbedoColor;

        public Vector2 TextureOffset;

        /// <summary>
        /// Defaults to (1, 1), unlike the other vector fields, which start at zero, so an instance
        /// built without setting it carries a unit scale.
        /// </summary>
        public Vector2 TextureScale = new Vector2(1, 1);

        public bool EnableEmissive;

        public bool ManualEmissive;
    }
}
