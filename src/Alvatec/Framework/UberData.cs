/*
 * Holds a set of XNA vectors, matrices and textures as assembly-internal fields, each with a
 * starting value, so other code in the assembly can fill and read them directly. The ambient,
 * light and emissive colors start at one, the second group of constants starts at zero, and the
 * matrices start at identity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public class UberData
    {
        /// <summary>
        /// The ambient colors and ratios start at Vector3.One, so multiplying by them leaves a
        /// value unchanged until they are assigned.
        /// </summary>
        internal Vector3 ambDiffColor = Vector3.One;
        internal Vector3 ambSpecColor = Vector3.One;

        internal Vector3 ambDiffRatio = Vector3.One;
        internal Vector3 ambSpecRatio = Vector3.One;

        internal Matrix world = Matrix.Identity;
        internal Matrix worldInverseTranspose = Matrix.Identity;
        internal Matrix worldViewProj = Matrix.Identity;

        /// <summary>
        /// The texture fields have no initializer, so they stay null until assigned.
        /// </summary>
        internal Texture2D albedoTexture;
        internal Texture2D emissiveTexture;

        internal Texture2D glossOcclusionTexture;
        internal Texture2D normalTexture;

        internal Texture2D specularTexture;
        internal TextureCube environmentTexture;

        // constants
        internal Vector3 fogColor = Vector3.Zero;
        /// <summary>
        /// These start at zero, unlike the ambient colors above, so any color built from them is
        /// black until it is set.
        /// </summary>
        internal Vector4 fogVector = Vector4.Zero;
        internal Vector4 albedoColor = Vector4.Zero;
        internal Vector3 ambientDiffuseColor0 = Vector3.Zero;
        internal Vector3 ambientDiffuseColor1 = Vector3.Zero;
        internal Vector3 ambientSpecularColor0 = Vector3.Zero;
        internal Vector3 ambientSpecularColor1 = Vector3.Zero;
        internal Vector3 eyePosition = Vector3.Zero;
        internal Vector4 specularGlossColor = Vector4.Zero;

        /// <summary>
        /// The light colors start at one, but light0_Vector starts as a zero vector, which has no
        /// direction until it is assigned.
        /// </summary>
        internal Vector3 light0_DiffuseColor = Vector3.One;
        internal Vector3 light0_SpecularColor = Vector3.One;
        internal Vector3 light0_Vector = Vector3.Zero;

        internal Vector3 emissiveColor = Vector3.One;
    }
}
