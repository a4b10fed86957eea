namespace Alvatec.Framework
{
    /// <summary>
    /// Each nested enum selects how one shading input is supplied. Every one starts with its off
    /// choice at zero, so a default-initialized field turns that input off.
    /// </summary>
    public static class UberEffectFeature
    {
        public enum Albedo
        {
            None,
            Color,
            Map
        }

        public enum AmbientDiffuse
        {
            Off,
            Sh,
            Direct
        }

        public enum AmbientSpecular
        {
            None,
            Uniform,
            Reflection
        }

        public enum DirectDiffuse
        {
            Off,
            Yes,
            Map
        }

        public enum DirectSpecular
        {
            No,
            Yes
        }

        public enum Emissive
        {
            None,
            Uniform,
            Manual,
            // emissive color with maps uses the RGB channels.
            Light // emissive color is taken at the alpha channel of the tex coord map and combined with the vertex color
        }

        public enum Gloss
        {
            None,
            Input,
            Texture
        }

        public enum Metal
        {
            None,
            Input,
            Texture
        }

        public enum Normal
        {
            None,
            Vertex,
            Pixel,
            Map,
            NormalMap,
            NormalMapRoad
        }

        /// <summary>
        /// Occlusion has no Uniform choice, only None or Yes.
        /// </summary>
        public enum Occlusion
        {
            None,
            Yes
        }

        public enum Up
        {
            Off,
            Plane,
            Sphere
        }
    };
}
