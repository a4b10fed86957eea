/*
 * Wraps a compiled shader effect so that its uniforms and samplers are reached through typed
 * fields, and picks the shader technique from a 64-bit feature key. The constructor clones the
 * source effect and binds each field to the uniform named in its Bind call. Each texture field
 * also gets a fixed sampler slot. Per draw, a subclass passes its feature collection's key to
 * Apply. Apply pushes the texture samplers to the device, resolves and caches the matching
 * technique, and applies that technique's first pass. UberEffect, SunEffect and PostEffect differ
 * only in which feature collection supplies the key, and each also re-selects the technique in
 * OnApply.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// Subclasses implement Apply(GraphicsDevice) by passing their own feature key to the protected
    /// Apply overload; the binding, sampler and technique logic is shared here.
    /// </summary>
    public abstract class CommonEffect : Effect
    {
        /// <summary>
        /// Each field below is tied by the constructor to the uniform named in its Bind call, and
        /// that name is the one to search for in the shader.
        /// </summary>
        public AlvatecEffectParamMatrix44 world;
        public AlvatecEffectParamMatrix44 viewProjection;
        public AlvatecEffectParamMatrix43 viewProjectionInverse;
        public AlvatecEffectParamMatrix33 worldInverseTranspose;
        public AlvatecEffectParamMatrix33 rotate;
        public AlvatecEffectParamVector4 nearFarFov;
        public AlvatecEffectParamVector3 cameraPosition;
        public AlvatecEffectParamVector3 cameraZenith;
        public AlvatecEffectParamVector4 up_Height;
        public AlvatecEffectParamVector3 ground;
        public AlvatecEffectParamVector3 normal;
        public AlvatecEffectParamVector4 logDepth;
        public AlvatecEffectParamVector4 albedoColor;
        public AlvatecEffectParamVector4 emissiveColor;
        public AlvatecEffectParamVector3 ambientColorLow;
        public AlvatecEffectParamVector3 ambientColorHigh;
        public AlvatecEffectParamVector3 horizonColor;
        public AlvatecEffectParamVector4 glossMetal;
        public AlvatecEffectParamVector4 reflectanceFactor;
        public AlvatecEffectParamVector3 lightDirection;
        public AlvatecEffectParamVector3 lightPosition;
        public AlvatecEffectParamVector3 lightColor; // intensity
        public AlvatecEffectParamVector4 lightMie_aerialIntensity;
        public AlvatecEffectParamVector4 sunMie;
        public AlvatecEffectParamVector3 sunDirection;
        public AlvatecEffectParamVector3 sunPosition;
        public AlvatecEffectParamVector4 moonMie;
        public AlvatecEffectParamVector3 moonDirection;
        public AlvatecEffectParamVector3 moonPosition;
        public AlvatecEffectParamVector3 fCH_f1MCH_f1PCH; // cloud height, fall off, penetration
        public AlvatecEffectParamVector4 fSV_fSW; // speed, wind
        public AlvatecEffectParamVector4 height_heightRatio_atmHeight_atmHeightRatio;
        public AlvatecEffectParamVector2 radius_squareRadius;
        public AlvatecEffectParamVector2 textureScale;
        public AlvatecEffectParamVector2 textureOffset;
        public AlvatecEffectParamVector4 renderTargetSize;
        public AlvatecEffectParamVector4 albedoTextureSize;
        public AlvatecEffectParamVector4 depthTextureSize;
        public AlvatecEffectParamVector4 fogTextureSize;
        public AlvatecEffectParamVector4 edgeTextureSize;
        public AlvatecEffectParamVector4 aerialTextureSize;
        public AlvatecEffectParamVector4 cloudsTextureSize;
        public AlvatecEffectParamVector3 wind;
        public AlvatecEffectParamVector4 fog;
        public AlvatecEffectParamVector4 clouds; // height(m), H / r, sqrt(m*m - h*h), discriminant
        public AlvatecEffectParamVector4 clouds1;
        public AlvatecEffectParamVector4 sun_Zenith_Set_Fade;
        public AlvatecEffectParamVector4 moon_Zenith_Set_Fade;
        public AlvatecEffectParamVector3 aerial;
        public AlvatecEffectParamVector4 attenuation;
        public AlvatecEffectParamVector4 environmentMipCount;
        /// <summary>
        /// Texture fields each get their own sampler slot, numbered in declaration order from 0
        /// (albedo) to 12 (atmosphere2).
        /// </summary>
        public AlvatecEffectParamTexture2D albedoTexture;
        public AlvatecEffectParamTexture2D emissiveTexture;
        public AlvatecEffectParamTexture2D normalTexture;
        public AlvatecEffectParamTexture2D glossOcclusionMetalTexture;
        public AlvatecEffectParamTextureCube environmentTexture;
        public AlvatecEffectParamTexture3D scatteringTexture;
        public AlvatecEffectParamTexture2D transmittanceTexture;
        public AlvatecEffectParamTexture2D depthTexture;
        public AlvatecEffectParamTexture2D edgeTexture;
        public AlvatecEffectParamTexture3D noiseTexture;
        public AlvatecEffectParamTexture2D atmosphere0Texture; // Fog
        public AlvatecEffectParamTexture2D atmosphere1Texture; // Atmopshere (In-Scattering)
        public AlvatecEffectParamTexture2D atmosphere2Texture; // Atmopshere (Transmittance)

        /// <summary>
        /// Starts true so the first SetTechnique call resolves a technique even when the incoming
        /// key equals the initial value of features.
        /// </summary>
        private bool dirty = true;
        /// <summary>
        /// Caches the technique found for each raw 64-bit feature key, so the name lookup in
        /// GetTechnique runs once per key; a null result is cached as well.
        /// </summary>
        private Dictionary<long, EffectTechnique> techniqueLut = new Dictionary<long, EffectTechnique>();

        /// <summary>
        /// Key of the most recently set technique, compared with the incoming key so re-selection
        /// can be skipped.
        /// </summary>
        private BitVector64 features;

        public abstract void Apply(GraphicsDevice device);

        public CommonEffect(string name, Effect source) : base(source)
        {
            this.Name = name;
            // Sized to the source effect's parameter count before any Bind call below runs.
            this.Bindings = new EffectBinding[source.Parameters.Count];

            this.world.Bind(this, "u_m44World");
            this.viewProjection.Bind(this, "u_m44ViewProjection");
            this.viewProjectionInverse.Bind(this, "u_m44ViewProjectionInverse");
            this.worldInverseTranspose.Bind(this, "u_m33WorldInverseTranspose");
            this.rotate.Bind(this, "u_m33Rotate");
            this.nearFarFov.Bind(this, "u_v3NearFarFov");
            this.cameraPosition.Bind(this, "u_v3CameraPosition");
            this.cameraZenith.Bind(this, "u_v3CameraZenith");
            this.up_Height.Bind(this, "u_v3Up_fHeight");
            this.ground.Bind(this, "u_v3Ground");
            this.normal.Bind(this, "u_v3Normal");
            this.logDepth.Bind(this, "u_v4LogDepth");
            this.albedoColor.Bind(this, "u_v4AlbedoColor");
            this.emissiveColor.Bind(this, "u_v4EmissiveColor");
            this.ambientColorLow.Bind(this, "u_v3AmbientColorLow");
            this.ambientColorHigh.Bind(this, "u_v3AmbientColorHigh");
            this.horizonColor.Bind(this, "u_v3HorizonColor");
            this.glossMetal.Bind(this, "u_fGloss_fNormGloss_fMetal_fGlossExponent");
            this.reflectanceFactor.Bind(this, "u_v4ReflectanceFactor");
            this.lightDirection.Bind(this, "u_v3LightDirection");
            this.lightPosition.Bind(this, "u_v3LightPosition");
            this.lightColor.Bind(this, "u_v3LightColor");
            this.lightMie_aerialIntensity.Bind(this, "u_v4LightMie");
            this.sunMie.Bind(this, "u_v4SunMie");
            this.sunDirection.Bind(this, "u_v3SunDirection");
            this.sunPosition.Bind(this, "u_v3SunPosition");
            this.moonMie.Bind(this, "u_v4MoonMie");
            this.moonDirection.Bind(this, "u_v3MoonDirection");
            this.moonPosition.Bind(this, "u_v3MoonPosition");
            this.fCH_f1MCH_f1PCH.Bind(this, "u_fCH_f1MCH_f1PCH");
            this.fSV_fSW.Bind(this, "u_fSV_fSW");
            this.height_heightRatio_atmHeight_atmHeightRatio.Bind(this, "u_fHeight_fHeightRatio_fAtmHeight_fAtmHeightRatio");
            this.radius_squareRadius.Bind(this, "u_fRadius_fSquareRadius");
            this.textureScale.Bind(this, "u_v2TextureScale");
            this.textureOffset.Bind(this, "u_v2TextureOffset");
            this.renderTargetSize.Bind(this, "u_v4RenderTargetSize");
            this.albedoTextureSize.Bind(this, "u_v4AlbedoTextureSize");
            this.depthTextureSize.Bind(this, "u_v4DepthTextureSize");
            this.fogTextureSize.Bind(this, "u_v4FogTextureSize");
            this.edgeTextureSize.Bind(this, "u_v4EdgeTextureSize");
            this.aerialTextureSize.Bind(this, "u_v4AerialTextureSize");
            this.cloudsTextureSize.Bind(this, "u_v4CloudsTextureSize");
            this.wind.Bind(this, "u_v3Wind");
            this.fog.Bind(this, "u_v4Fog");
            this.clouds.Bind(this, "u_v4Clouds");
            this.clouds1.Bind(this, "u_v4Clouds1");
            this.sun_Zenith_Set_Fade.Bind(this, "u_v4Sun_fZenith_fSet_fFade");
            this.moon_Zenith_Set_Fade.Bind(this, "u_v4Moon_fZenith_fSet_fFade");
            this.aerial.Bind(this, "u_v3Aerial");
            this.attenuation.Bind(this, "u_v4Attenuation");
            this.environmentMipCount.Bind(this, "u_Instanced_NonUniformScale_EnvMipCount");
            this.albedoTexture.Bind(this, 0, "u_t2AlbedoSampler");
            this.emissiveTexture.Bind(this, 1, "u_t2EmissiveSampler");
            this.normalTexture.Bind(this, 2, "u_t2NormalSampler");
            this.glossOcclusionMetalTexture.Bind(this, 3, "u_t2GlossOcclusionMetalSampler");
            this.environmentTexture.Bind(this, 4, "u_tcEnvironmentSampler");
            this.scatteringTexture.Bind(this, 5, "u_t3ScatteringSampler");
            this.transmittanceTexture.Bind(this, 6, "u_t2TransmittanceSampler");
            this.depthTexture.Bind(this, 7, "u_t2DepthSampler");
            this.edgeTexture.Bind(this, 8, "u_t2EdgeSampler");
            this.noiseTexture.Bind(this, 9, "u_t3NoiseSampler");
            this.atmosphere0Texture.Bind(this, 10, "u_t2Atmosphere0Sampler");
            this.atmosphere1Texture.Bind(this, 11, "u_t2Atmosphere1Sampler");
            this.atmosphere2Texture.Bind(this, 12, "u_t2Atmosphere2Sampler");

            // Gives the texture scale a starting value of (1, 1) for callers that never set it.
            textureScale.SetF(1f, 1f);
        }

        protected void Apply(GraphicsDevice device, BitVector64 features)
        {
            // The device's sampler states are fetched once and handed to each texture field's
            // ApplyTo.
            var ss = device.SamplerStates;

            this.albedoTexture.ApplyTo(ss);
            this.emissiveTexture.ApplyTo(ss);
            this.normalTexture.ApplyTo(ss);
            this.glossOcclusionMetalTexture.ApplyTo(ss);
            this.environmentTexture.ApplyTo(ss);
            this.scatteringTexture.ApplyTo(ss);
            this.transmittanceTexture.ApplyTo(ss);
            this.depthTexture.ApplyTo(ss);
            this.edgeTexture.ApplyTo(ss);
            this.noiseTexture.ApplyTo(ss);
            this.atmosphere0Texture.ApplyTo(ss);
            this.atmosphere1Texture.ApplyTo(ss);
            this.atmosphere2Texture.ApplyTo(ss);

            // The technique must be chosen before its pass is applied; swapping these two steps
            // would apply a pass of the previously selected technique.
            this.SetTechnique(features);
            this.CurrentTechnique.Passes[0].ApplyAlvatec();
        }

        protected EffectTechnique GetTechnique(BitVector64 features)
        {
            EffectTechnique technique;
            var key = features.Data;

            // On a miss the technique is looked up by the name EffectFeatureCollection builds from
            // the key, and the result, null included, is stored so the same key never searches
            // Techniques again.
            if (!techniqueLut.TryGetValue(key, out technique))
            {
                technique = Techniques[EffectFeatureCollection.Name(features)];
                techniqueLut[key] = technique;
            }

            return technique;
        }

        private bool SetTechnique(BitVector64 features)
        {
            // Re-selection runs only on the first call or when the key differs from the stored
            // one; otherwise the method returns false without touching CurrentTechnique.
            if (this.features.Data != features.Data || dirty)
            {
                dirty = false;

                var technique = GetTechnique(features);

                // features is recorded only when the technique actually changes, so a new key that
                // maps to the current technique leaves the old key stored and is resolved again,
                // from the cache, on later calls.
                if (this.CurrentTechnique != technique)
                {
                    this.features = features;
                    this.CurrentTechnique = technique;

                    // A key with no matching technique yields null, and the debug fallback
                    // technique is used instead; features still records the unmatched key, so the
                    // fallback stays until the key changes.
                    if (this.CurrentTechnique == null)
                    {
                        this.CurrentTechnique = this.Techniques["t_DebugFallback"];
                    }

                    // true tells the caller that the technique changed on this call.
                    return true;
                }
            }

            return false;
        }

        protected bool SetTechnique(BitVector64 features, EffectFeatureCollection declaration)
        {
            // Reports whether the current technique changed, exactly as the private overload does.
            bool changed = SetTechnique(features);

            return changed;
        }

        public void ClearTextures(GraphicsDevice device)
        {
            // Each texture field is reset with null arguments, so no field keeps a texture from an
            // earlier draw.
            this.albedoTexture.Set(null, null);
            this.emissiveTexture.Set(null, null);
            this.normalTexture.Set(null, null);
            this.glossOcclusionMetalTexture.Set(null, null);
            this.environmentTexture.Set(null, null);
            this.scatteringTexture.Set(null, null);
            this.transmittanceTexture.Set(null, null);
            this.depthTexture.Set(null, null);
            this.edgeTexture.Set(null, null);
            this.noiseTexture.Set(null, null);
            this.atmosphere0Texture.Set(null, null);
            this.atmosphere1Texture.Set(null, null);
            this.atmosphere2Texture.Set(null, null);

            // The textures already bound to the device's slots are cleared too, not just the
            // fields.
            device.Textures.Clear();
        }
    }

    public class UberEffect : CommonEffect
    {
        /// <summary>
        /// Its Key selects the technique on every Apply and OnApply, so set it before drawing.
        /// </summary>
        public UberEffectFeatureCollection Features;

        public UberEffect(string name, Effect source) : base(name, source) { }

        public override void Apply(GraphicsDevice device)
        {
            // Features.Key is read on every call, so a change to Features takes effect at the next
            // Apply.
            base.Apply(device, Features.Key);
        }

        protected override void OnApply()
        {
            // OnApply runs when one of this effect's passes is applied through EffectPass.Apply,
            // so the technique follows Features.Key there too, not only through
            // Apply(GraphicsDevice).
            SetTechnique(Features.Key, UberEffectFeatureCollection.Declaration);

            base.OnApply();
        }
    }

    /// <summary>
    /// Works like UberEffect, but SunEffectFeatureCollection supplies the key.
    /// </summary>
    public class SunEffect : CommonEffect
    {
        public SunEffectFeatureCollection Features;

        public SunEffect(string name, Effect source) : base(name, source) { }

        public override void Apply(GraphicsDevice device)
        {
            base.Apply(device, Features.Key);
        }

        protected override void OnApply()
        {
            SetTechnique(Features.Key, SunEffectFeatureCollection.Declaration);

            base.OnApply();
        }
    }

    /// <summary>
    /// Works like UberEffect, but PostEffectFeatureCollection supplies the key.
    /// </summary>
    public class PostEffect : CommonEffect
    {
        public PostEffectFeatureCollection Features;

        public PostEffect(string name, Effect source) : base(name, source) { }

        public override void Apply(GraphicsDevice device)
        {
            base.Apply(device, Features.Key);
        }

        protected override void OnApply()
        {
            SetTechnique(Features.Key, PostEffectFeatureCollection.Declaration);

            base.OnApply();
        }
    }
}
