/*
 * Lists the choices for each shading feature as enums whose member order is their numeric value.
 * EffectFeatureDeclaration sizes a bit section from each enum's member count and writes these
 * values into technique names. Reordering, inserting or removing a member therefore changes both
 * the packed keys and the names looked up.
 */
using Alvatec.Framework;

namespace Alvatec.Framework
{
    public static class EffectFeature
    {
        /// <summary>
        /// Five members, so its section is created for values up to 5 and takes 3 bits; MapTx is
        /// stored as 4.
        /// </summary>
        public enum Albedo
        {
            Off,
            Uniform,
            Map,
            MapUniform,
            MapTx,
        }

        public enum AmbDiff
        {
            Off,
            ColorVertex,
            Color,
            Hemi,
            Cube,
        }

        public enum AmbSpec
        {
            Off,
            Color,
            Hemi,
            Cube,
        }

        public enum Depth
        {
            Linear,
            Logaritmic,
        }

        public enum DirDiff
        {
            Off,
            LambertVertex,
            Color,
            Lambert,
        }

        public enum DirSpec
        {
            Off,
            BlinnVertex,
            Phong,
            Blinn,
            Cook,
        }

        public enum Emissive
        {
            Off,
            Uniform,
            Map,
        }

        public enum Fog
        {
            Off,
            Vertex,
            Linear,
            Exponential2,
        }

        public enum Gloss
        {
            Off,
            Uniform,
            Map,
        }

        public enum Normal
        {
            Off,
            Color,
            Map,
        }

        public enum Occlusion
        {
            Off,
            Map,
        }

        public enum Specular
        {
            Off,
            Uniform,
            Map,
        }
    }

    
}
