/*
 * Wraps a compiled effect with handles to its named parameters and picks one of its techniques
 * from a packed feature key. The constructor resolves every parameter by name once, and the Set
 * methods write values straight to those handles, except that the texture setters keep their
 * sampler state until Apply. Apply binds each stored sampler to a fixed device slot when its
 * texture is present. It then has SetTechnique turn the feature bits into a technique through an
 * EffectFeatureDeclaration name, cached per key, and applies the first pass. Subclasses supply the
 * declaration and the key.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public class CommonEffect : Effect
    {
        /// <summary>
        /// Handles are resolved by name in the constructor and kept for the life of the effect;
        /// Apply tests the texture handles for null before reading their values.
        /// </summary>
        public readonly EffectParameter worldInverseTransposeParam;
        public readonly EffectParameter worldViewProjParam;
        public readonly EffectParameter worldViewParam;

        public readonly EffectParameter eyePositionParam;
        public readonly EffectParameter eyeUpParam;
        public readonly EffectParameter depthNearFarParam;
        public readonly EffectParameter albedoColorParam;
        public readonly EffectParameter emissiveColorParam;
        public readonly EffectParameter specularColorGlossParam;

        public readonly EffectParameter ambientSpecularColor0Param;
        public readonly EffectParameter ambientDiffuseColor0Param;
        public readonly EffectParameter ambientSpecularColor1Param;
        public readonly EffectParameter ambientDiffuseColor1Param;

        public readonly EffectParameter fogColorParam;
        public readonly EffectParameter fogVectorParam;
        public readonly EffectParameter fogThicknessParam;

        public readonly EffectParameter light0_VectorParam;
        public readonly EffectParameter light0_DiffuseColorParam;
        public readonly EffectParameter light0_SpecularColorParam;

        public readonly EffectParameter textureScaleParam;
        public readonly EffectParameter worldParam;
        public readonly EffectParameter albedoTextureParam;
        public readonly EffectParameter emissiveTextureParam;
        public readonly EffectParameter normalTextureParam;
        public readonly EffectParameter specularTextureParam;
        public readonly EffectParameter glossOcclusionTextureParam;
        public readonly EffectParameter environmentTextureParam;
        public readonly EffectParameter depthTextureParam;
        public readonly EffectParameter lutTextureParam;

        /// <summary>
        /// Sampler states handed in with each texture reach the device only in Apply, never at set
        /// time, so the last sampler passed before Apply is the one bound.
        /// </summary>
        private SamplerState albedoSampler;
        private SamplerState emissiveSampler;
        private SamplerState normalSampler;
        private SamplerState specularSampler;
        private SamplerState glossOcclusionSampler;
        private SamplerState environmentSampler;
        private SamplerState depthSampler;
        private SamplerState lutSampler;

        /// <summary>
        /// Feature bits of the technique last switched to by SetTechnique, compared by their packed
        /// Data so that an unchanged key skips the lookup.
        /// </summary>
        private BitVector32 features;

        /// <summary>
        /// Starts true so the first SetTechnique call resolves a technique even when the requested
        /// key equals the default value of features.
        /// </summary>
        private bool dirty = true;

        /// <summary>
        /// Maps packed feature bits to a technique, filled lazily by GetTechnique; entries are
        /// never removed.
        /// </summary>
        private Dictionary<int, EffectTechnique> techniqueLut = new Dictionary<int, EffectTechnique>();

        /// <summary>
        /// Builds a technique name through the declaration only on the first request for a given
        /// bit pattern; later calls with the same Data are dictionary hits. The cache is keyed by
        /// the bits alone, so a pattern keeps the technique first found for it, whatever
        /// declaration is passed later.
        /// </summary>
        protected EffectTechnique GetTechnique(EffectFeatureDeclaration declaration, BitVector32 features)
        {
            EffectTechnique technique = null;

            var key = features.Data;

            if (this.techniqueLut.TryGetValue(key, out technique) == false)
            {
                // The string produced by the declaration is what selects the technique in the
                // compiled effect.
                technique = this.Techniques[declaration.Name(features)];
                this.techniqueLut[key] = technique;
            }

            return technique;
        }

        /// <summary>
        /// Resolves a technique when the key differs from the last switch or when nothing has been
        /// chosen yet, and returns true only when CurrentTechnique actually changes. If the
        /// resolved technique is already current, features is left unchanged, so the next call with
        /// the same key resolves again as a cache hit instead of returning early.
        /// </summary>
        protected bool SetTechnique(EffectFeatureDeclaration declaration, BitVector32 features)
        {
            if (this.features.Data != features.Data || this.dirty)
            {
                // Cleared before the lookup, so dirty only forces the first resolution.
                this.dirty = false;

                var technique = GetTechnique(declaration, features);

                if (this.CurrentTechnique != technique)
                {
                    this.features = features;
                    this.CurrentTechnique = technique;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clones the given effect through the base constructor, then looks up each parameter by
        /// its shader name. The handles are read-only afterwards, so a renamed shader parameter has
        /// to be renamed here as well.
        /// </summary>
        public CommonEffect(Effect source)
            : base(source)
		{
            worldInverseTransposeParam = Parameters["u_m33WorldInverseTranspose"];
            worldViewProjParam = Parameters["u_m44WorldViewProj"];
            worldViewParam = Parameters["u_m44WorldView"];

            eyePositionParam = Parameters["u_v3EyePosition"];
            eyeUpParam = Parameters["u_v3EyeUp"];
            depthNearFarParam = Parameters["u_fDepth_fNear_fFar"];
            albedoColorParam = Parameters["u_v4AlbedoColor"];
            emissiveColorParam = Parameters["u_v4EmissiveColor"];
            specularColorGlossParam = Parameters["u_v3SpecularColor_fGloss"];

            ambientSpecularColor0Param = Parameters["u_v3AmbientSpecularColor0"];
            ambientDiffuseColor0Param = Parameters["u_v3AmbientDiffuseColor0"];
            ambientSpecularColor1Param = Parameters["u_v3AmbientSpecularColor1"];
            ambientDiffuseColor1Param = Parameters["u_v3AmbientDiffuseColor1"];

            fogColorParam = Parameters["u_v3FogColor"];
            fogVectorParam = Parameters["u_v4FogVector"];
            fogThicknessParam = Parameters["u_fFogThickness"];

            light0_VectorParam = Parameters["u_v3Light0_Vector"];
            light0_DiffuseColorParam = Parameters["u_v3Light0_DiffuseColor"];
            light0_SpecularColorParam = Parameters["u_v3Light0_SpecularColor"];

            worldParam = Parameters["u_m43World"];
            textureScaleParam = Parameters["u_v2TextureScale"];
            albedoTextureParam = Parameters["u_t2AlbedoSampler"];
            emissiveTextureParam = Parameters["u_t2EmissiveSampler"];
            normalTextureParam = Parameters["u_t2NormalSampler"];
            specularTextureParam = Parameters["u_t2SpecularSampler"];
            glossOcclusionTextureParam = Parameters["u_t2GlossOcclusionSampler"];
            environmentTextureParam = Parameters["u_tcEnvironmentSampler"];
            depthTextureParam = Parameters["u_t2DepthSampler"];
            lutTextureParam = Parameters["u_t2LutSampler"];
        }

        /// <summary>
        /// Writes the matrix to its parameter at once; no comparison with the previous value
        /// happens here or in the other plain setters.
        /// </summary>
        public void SetWorld(ref Matrix value)
        {
            this.worldParam.SetValue(value);
        }

        public void SetWorldInverseTranspose(ref Matrix value)
        {
            this.worldInverseTransposeParam.SetValue(value);
        }

        public void SetWorldViewProj(ref Matrix value)
        {
            this.worldViewProjParam.SetValue(value);
        }

        public void SetWorldView(ref Matrix value)
        {
            this.worldViewParam.SetValue(value);
        }

        public void SetEyePosition(ref Vector3 value)
        {
            this.eyePositionParam.SetValue(value);
        }

        public void SetEyeUp(ref Vector3 value)
        {
            this.eyeUpParam.SetValue(value);
        }

        public void SetDepthNearFar(ref Vector3 value)
        {
            this.depthNearFarParam.SetValue(value);
        }

        public void SetFogColor(ref Vector3 value)
        {
            this.fogColorParam.SetValue(value);
        }

        public void SetFogVector(ref Vector4 value)
        {
            this.fogVectorParam.SetValue(value);
        }

        public void SetFogThickness(float value)
        {
            this.fogThicknessParam.SetValue(value);
        }

        /// <summary>
        /// Writes the texture at once but only stores the sampler, which Apply binds to slot 0
        /// while this parameter holds a texture.
        /// </summary>
        public void SetAlbedoTexture(Texture2D texture, SamplerState sampler)
        {
            this.albedoTextureParam.SetValue(texture);
            this.albedoSampler = sampler;
        }

        public void SetEmissiveTexture(Texture2D texture, SamplerState sampler)
        {
            this.emissiveTextureParam.SetValue(texture);
            this.emissiveSampler = sampler;
        }

        public void SetGlossOcclusionTexture(Texture2D texture, SamplerState sampler)
        {
            this.glossOcclusionTextureParam.SetValue(texture);
            this.glossOcclusionSampler = sampler;
        }

        public void SetNormalTexture(Texture2D texture, SamplerState sampler)
        {
            this.normalTextureParam.SetValue(texture);
            this.normalSampler = sampler;
        }

        public void SetSpecularTexture(Texture2D texture, SamplerState sampler)
        {
            this.specularTextureParam.SetValue(texture);
            this.specularSampler = sampler;
        }

        /// <summary>
        /// Takes a cube texture, so Apply tests it with GetValueTextureCube and binds its sampler
        /// to slot 5.
        /// </summary>
        public void SetEnvironmentTexture(TextureCube texture, SamplerState sampler)
        {
            this.environmentTextureParam.SetValue(texture);
            this.environmentSampler = sampler;
        }

        public void SetDepthTexture(Texture2D texture, SamplerState sampler)
        {
            this.depthTextureParam.SetValue(texture);
            this.depthSampler = sampler;
        }

        public void SetLutTexture(Texture2D texture, SamplerState sampler)
        {
            this.lutTextureParam.SetValue(texture);
            this.lutSampler = sampler;
        }

        public void SetAlbedoColor(ref Vector4 value)
        {
            this.albedoColorParam.SetValue(value);
        }

        public void SetSpecularColorGloss(ref Vector4 value)
        {
            this.specularColorGlossParam.SetValue(value);
        }

        public void SetEmissiveColor(ref Vector4 value)
        {
            this.emissiveColorParam.SetValue(value);
        }

        public void SetAmbientDiffuseColor0(ref Vector3 value)
        {
            this.ambientDiffuseColor0Param.SetValue(value);
        }

        public void SetAmbientDiffuseColor1(ref Vector3 value)
        {
            this.ambientDiffuseColor1Param.SetValue(value);
        }

        public void SetAmbientSpecularColor0(ref Vector3 value)
        {
            this.ambientSpecularColor0Param.SetValue(value);
        }

        public void SetAmbientSpecularColor1(ref Vector3 value)
        {
            this.ambientSpecularColor1Param.SetValue(value);
        }

        public void SetLight0DiffuseColor(ref Vector3 value)
        {
            this.light0_DiffuseColorParam.SetValue(value);
        }

        public void SetLight0SpecularColor(ref Vector3 value)
        {
            this.light0_SpecularColorParam.SetValue(value);
        }

        public void SetLight0Vector(ref Vector3 value)
        {
            this.light0_VectorParam.SetValue(value);
        }

        public void SetTextureScale(ref Vector2 value)
        {
            this.textureScaleParam.SetValue(value);
        }

        /// <summary>
        /// Slots are fixed per texture: 0 albedo, 1 emissive, 2 normal, 3 specular, 4
        /// gloss/occlusion, 5 environment, 6 depth, 7 lut. A slot whose parameter is missing or
        /// holds no texture is left untouched and keeps whatever sampler the device already had.
        /// </summary>
        protected void Apply(GraphicsDevice device, EffectFeatureDeclaration declaration, BitVector32 features)
        {
            var samplers = device.SamplerStates;

            if (this.albedoTextureParam != null &&
                this.albedoTextureParam.GetValueTexture2D() != null)
                samplers[0] = this.albedoSampler;

            if (this.emissiveTextureParam != null &&
                this.emissiveTextureParam.GetValueTexture2D() != null)
                samplers[1] = this.emissiveSampler;

            if (this.normalTextureParam != null &&
                this.normalTextureParam.GetValueTexture2D() != null)
                samplers[2] = this.normalSampler;

            if (this.specularTextureParam != null &&
                this.specularTextureParam.GetValueTexture2D() != null)
                samplers[3] = this.specularSampler;

            if (this.glossOcclusionTextureParam != null &&
                this.glossOcclusionTextureParam.GetValueTexture2D() != null)
                samplers[4] = this.glossOcclusionSampler;

            if (this.environmentTextureParam != null &&
                this.environmentTextureParam.GetValueTextureCube() != null)
                samplers[5] = this.environmentSampler;

            if (this.depthTextureParam != null &&
                this.depthTextureParam.GetValueTexture2D() != null)
                samplers[6] = this.depthSampler;

            if (this.lutTextureParam != null &&
                this.lutTextureParam.GetValueTexture2D() != null)
                samplers[7] = this.lutSampler;

            // The technique is settled after the samplers and before the pass, so the pass applied
            // below belongs to the key passed in; the change flag is not needed here.
            SetTechnique(declaration, features);

            // Only the first pass of the chosen technique is applied; any further passes in it are
            // not run by this method.
            CurrentTechnique.Passes[0].Apply();
        }
    }
}
