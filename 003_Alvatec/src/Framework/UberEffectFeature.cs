namespace Alvatec.Framework
{
    /// <summary>
    /// Each nested enum selects how one shading input is supplied. Every one starts with Off at
    /// zero, so a default-initialized field turns that input off.
    /// </summary>
    public static class UberEffectFeature
    {
        public enum Albedo
        {
            Off,
            Uniform,
            Map
        }

        public enum AmbientDiffuse
        {
            Off,
            Uniform,
            UniformHackTerrainPavements
        }

        public enum AmbientSpecular
        {
            Off,
            Uniform,
            Map
        }

        public enum DirectDiffuse
        {
            Off,
            Uniform,
            Map
        }

        public enum DirectSpecular
        {
            Off,
            Uniform
        }

        public enum Emissive
        {
            Off,
            Uniform,
            Map,
            // emissive color with maps uses the RGB channels.
            Map_VertexColor // emissive color is taken at the alpha channel of the tex coord map and combined with the vertex color
        }

        public enum Gloss
        {
            Off,
            Uniform,
            Map
        }

        public enum Metal
        {
            Off,
            Uniform,
            Map
        }

        public enum Normal
        {
            Off,
            Vertex,
            Pixel,
            Map
        }

        /// <summary>
        /// Occlusion has no Uniform choice, only Off or Map.
        /// </summary>
        public enum Occlusion
        {
            Off,
            Map
        }

        public enum Up
        {
            Off,
            Uniform,
            Pixel
        }
    };
}
