/*
 * Wraps the medium-quality terrain shader, adding sun lighting, two detail normal maps, wind, fade
 * and lookup-table inputs to what the low-quality base already handles. Each constructor looks up
 * every extra shader parameter by name once and keeps the handle in a field. Each property then
 * reads or writes its shader value through that handle, so a value set here stays on the effect
 * until it is changed. Clone runs the same lookups on a fresh copy. OnApply adds no per-draw work
 * of its own.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlvatecFramework = Alvatec.Framework;
#endregion

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Extends the low-quality terrain effect with sun lighting, two detail normal maps, wind, fade
	/// and lookup-table settings.
	/// </summary>
	public class TerrainEffectMedium : TerrainEffectLow
	{
        /// <summary>
        /// Public constructor.
        /// </summary>
        ///
        /// <param name="source">The source effect.</param>
        public TerrainEffectMedium(Effect source)
            : base(source)
        {
            // These names must exist in the medium-quality shader; the base constructor has
            // already resolved the shared parameters.
            sunDirectionParam = Parameters["u_v3Light0_Vector"];
            // Color0 and Color1 are looked up as two separate parameters and are set independently
            // through their own properties.
            color0Param = Parameters["Color0"];
            color1Param = Parameters["Color1"];
            lfoNormalTextureParam = Parameters["LFONormalSampler"];
            // Each of the two normal-map textures has its own scale and offset parameter, so the
            // two maps can be tiled and shifted independently.
            lfoNormalScale12Param = Parameters["LFONormalScale12"];
            lfoNormalOffset12Param = Parameters["LFONormalOffset12"];
            hfoNormalTextureParam = Parameters["HFONormalSampler"];
            hfoNormalScale12Param = Parameters["HFONormalScale12"];
            hfoNormalOffset12Param = Parameters["HFONormalOffset12"];
            // Wind, fade and the Fresnel-related values are Vector4 or Vector3 handles, and the
            // shader decides how their components are used.
            windSpeedParam = Parameters["WindSpeed"];
            invFadeDistanceParam = Parameters["InvFadeDistance"];
            fadePowerParam = Parameters["FadePower"];
            fresEnvRefrParam = Parameters["FresEnvRefr"];
            sunColorParam = Parameters["SunColor"];
            // The lookup texture and its range are separate parameters; changing LutTexture leaves
            // LutRange as it was.
            lutTextureParam = Parameters["LutSampler"];
            lutRangeParam = Parameters["LutRange"];
            // The specular exponent is the only scalar handle fetched here, which is why its
            // property uses GetValueSingle.
            specularExponentParam = Parameters["u_fSpecularExponent"];
        }
        /// <summary>
        /// Protected constructor for derived classes.
        /// </summary>
        ///
        /// <param name="cloneSource">The source of which to clone.</param>
        protected TerrainEffectMedium(TerrainEffectMedium cloneSource)
            : base(cloneSource)
        {
            // The lookups are repeated here because the copy has its own parameter collection, and
            // handles taken from the source would still point at the source effect's parameters.
            sunDirectionParam = Parameters["u_v3Light0_Vector"];
            color0Param = Parameters["Color0"];
            color1Param = Parameters["Color1"];
            lfoNormalTextureParam = Parameters["LFONormalSampler"];
            lfoNormalScale12Param = Parameters["LFONormalScale12"];
            lfoNormalOffset12Param = Parameters["LFONormalOffset12"];
            hfoNormalTextureParam = Parameters["HFONormalSampler"];
            hfoNormalScale12Param = Parameters["HFONormalScale12"];
            hfoNormalOffset12Param = Parameters["HFONormalOffset12"];
            windSpeedParam = Parameters["WindSpeed"];
            invFadeDistanceParam = Parameters["InvFadeDistance"];
            fadePowerParam = Parameters["FadePower"];
            fresEnvRefrParam = Parameters["FresEnvRefr"];
            sunColorParam = Parameters["SunColor"];
            lutTextureParam = Parameters["LutSampler"];
            lutRangeParam = Parameters["LutRange"];
            // This list has to match the public constructor name for name. A parameter added in
            // only one constructor leaves its field null in instances built by the other, and the
            // matching property then throws on use.
            specularExponentParam = Parameters["u_fSpecularExponent"];
        }
        /// <summary>
        /// Creates a clone of the current TerrainEffectMedium instance.
        /// </summary>
        ///
        /// <returns>
        /// A TerrainEffectMedium instance that is a copy of the current instance.
        /// </returns>
        public override Effect Clone()
        {
            // Runs the parameter lookups again on the copy; fields kept only in the base are
            // copied by the base copy constructor.
            return new TerrainEffectMedium(this);
        }
        /// <summary>
        /// Updates the effect parameters before drawing.
        /// </summary>
        protected override bool OnApply()
        {        
            
            // All per-draw work is done by the base class.
            return base.OnApply();
            
        }
        #region Fields
        /// <summary>
        /// Handles are fetched once at construction, so each property access does not search the
        /// parameter collection by name.
        /// </summary>
        private EffectParameter sunDirectionParam;
        private EffectParameter color0Param;
        private EffectParameter color1Param;
        private EffectParameter lfoNormalTextureParam;
        private EffectParameter lfoNormalScale12Param;
        private EffectParameter lfoNormalOffset12Param;
        private EffectParameter hfoNormalTextureParam;
        private EffectParameter hfoNormalScale12Param;
        private EffectParameter hfoNormalOffset12Param;
        private EffectParameter windSpeedParam;
        private EffectParameter invFadeDistanceParam;
        private EffectParameter fadePowerParam;
        private EffectParameter fresEnvRefrParam;
        private EffectParameter sunColorParam;
        private EffectParameter lutTextureParam;
        private EffectParameter lutRangeParam;
        private EffectParameter specularExponentParam;
        #endregion
        #region Properties
        /// <summary>
        /// SunDirection goes into the shader as a plain Vector3 and is not normalised here.
        /// Whatever vector the caller sets is exactly what the shader receives.
        /// </summary>
        public Vector3 SunDirection
        {
            get { return sunDirectionParam.GetValueVector3(); }
            set { sunDirectionParam.SetValue(value); }
        }
        public Vector3 Color0
        {
            get { return color0Param.GetValueVector3(); }
            set { color0Param.SetValue(value); }
        }
        public Vector3 Color1
        {
            get { return color1Param.GetValueVector3(); }
            set { color1Param.SetValue(value); }
        }
        /// <summary>
        /// Texture getters return whatever texture is currently bound to the sampler parameter, or
        /// null if none has been set.
        /// </summary>
        public Texture2D LfoNormalTexture
        {
            get { return lfoNormalTextureParam.GetValueTexture2D(); }
            set { lfoNormalTextureParam.SetValue(value); }
        }
        public Vector4 LfoNormalScale12
        {
            get { return lfoNormalScale12Param.GetValueVector4(); }
            set { lfoNormalScale12Param.SetValue(value); }
        }
        public Vector4 LfoNormalOffset12
        {
            get { return lfoNormalOffset12Param.GetValueVector4(); }
            set { lfoNormalOffset12Param.SetValue(value); }
        }
        public Texture2D HfoNormalTexture
        {
            get { return hfoNormalTextureParam.GetValueTexture2D(); }
            set { hfoNormalTextureParam.SetValue(value); }
        }
        public Vector4 HfoNormalScale12
        {
            get { return hfoNormalScale12Param.GetValueVector4(); }
            set { hfoNormalScale12Param.SetValue(value); }
        }
        public Vector4 HfoNormalOffset12
        {
            get { return hfoNormalOffset12Param.GetValueVector4(); }
            set { hfoNormalOffset12Param.SetValue(value); }
        }
        /// <summary>
        /// Each property's C# type has to agree with the type the shader declares for that name.
        /// Otherwise the typed get and set calls on the parameter fail.
        /// </summary>
        public Vector4 WindSpeed
        {
            get { return windSpeedParam.GetValueVector4(); }
            set { windSpeedParam.SetValue(value); }
        }
        /// <summary>
        /// InvFadeDistance is a Vector3, while FadePower next to it is a Vector4. Each property
        /// follows its own shader declaration rather than a shared layout.
        /// </summary>
        public Vector3 InvFadeDistance
        {
            get { return invFadeDistanceParam.GetValueVector3(); }
            set { invFadeDistanceParam.SetValue(value); }
        }
        public Vector4 FadePower
        {
            get { return fadePowerParam.GetValueVector4(); }
            set { fadePowerParam.SetValue(value); }
        }
        public Vector4 FresEnvRefr
        {
            get { return fresEnvRefrParam.GetValueVector4(); }
            set { fresEnvRefrParam.SetValue(value); }
        }
        public Vector3 SunColor
        {
            get { return sunColorParam.GetValueVector3(); }
            set { sunColorParam.SetValue(value); }
        }
        /// <summary>
        /// LutTexture and LutRange are independent setters, so callers that swap the table must set
        /// the range themselves if it changes.
        /// </summary>
        public Texture2D LutTexture
        {
            get { return lutTextureParam.GetValueTexture2D(); }
            set { lutTextureParam.SetValue(value); }
        }
        public Vector4 LutRange
        {
            get { return lutRangeParam.GetValueVector4(); }
            set { lutRangeParam.SetValue(value); }
        }
        /// <summary>
        /// The float set here is passed to the shader as is, with no clamping or range check.
        /// </summary>
        public float SpecularExponent
        {
            get { return specularExponentParam.GetValueSingle(); }
            set { specularExponentParam.SetValue(value); }
        }

        #endregion
    }
}
