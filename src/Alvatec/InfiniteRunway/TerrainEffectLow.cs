/*
 * Wraps a compiled terrain shader Effect and exposes its parameters as typed properties: matrices,
 * fog, Fresnel terms, diffuse color, and four land-cover textures with a mask. Matrix setters only
 * store values and raise dirty flags. OnApply then hands those flags to framework helpers, which
 * compute world-view-projection, fog and lighting values and write them to the cached parameters.
 * Texture, vector, scalar and fog color properties skip this tracking and read or write their
 * shader parameters directly. Cloning copies the cached matrices and fog range onto an Effect
 * built from the source effect.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using AlvatecFramework = Alvatec.Framework;
#endregion

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Terrain effect with directional lighting and fog.
    /// </summary>
    public class TerrainEffectLow : Effect, IEffectMatrices, IEffectFog
    {
        /// <summary>
        /// Public constructor.
        /// </summary>
        ///
        /// <param name="source">The source effect.</param>
        public TerrainEffectLow(Effect source)
            : base(source)
        {
            // Parameters are looked up by name once here, so the property accessors and OnApply
            // reuse the handles instead of repeating string lookups. The names must match the
            // shader's declarations.
            diffuseColorParam = Parameters["u_v3DiffuseColor"];
            fogColorParam = Parameters["u_v3FogColor"];
            fogVectorParam = Parameters["u_v4FogVector"];
            fresnelIntensityParam = Parameters["u_fFresnelIntensity"];
            fresnelExponentParam = Parameters["u_fFresnelExponent"];
            maskTextureParam = Parameters["MaskSampler"];
            landCoverTexture1Param = Parameters["LandCover1Sampler"];
            landCoverTexture2Param = Parameters["LandCover2Sampler"];
            landCoverTexture3Param = Parameters["LandCover3Sampler"];
            landCoverTexture4Param = Parameters["LandCover4Sampler"];
            landCoverTextureOffset12Param = Parameters["LandCoverTextureOffset12"];
            landCoverTextureOffset34Param = Parameters["LandCoverTextureOffset34"];
            landCoverTextureScale12Param = Parameters["LandCoverTextureScale12"];
            landCoverTextureScale34Param = Parameters["LandCoverTextureScale34"];
            landCoverMaskTextureExtentsParam = Parameters["LandCoverMaskTextureExtents"];
            eyePositionParam = Parameters["u_v3EyePosition"];
            worldParam = Parameters["u_m43World"];
            worldViewProjParam = Parameters["u_m44WorldViewProj"];
            worldInverseTransposeParam = Parameters["u_m33WorldInverseTranspose"];
        }
        /// <summary>
        /// Protected constructor for derived classes.
        /// </summary>
        ///
        /// <param name="cloneSource">The source of which to clone.</param>
        protected TerrainEffectLow(TerrainEffectLow cloneSource)
            : this((Effect)cloneSource)
        {
            // Only matrices, camera position and fog range are copied. dirtyFlags is not copied,
            // so a clone starts with All set and recomputes every derived value on its first
            // apply.
            world = cloneSource.world;
            view = cloneSource.view;
            projection = cloneSource.projection;
            worldView = cloneSource.worldView;
            cameraPosition = cloneSource.cameraPosition;
            fogStart = cloneSource.fogStart;
            fogEnd = cloneSource.fogEnd;
        }
        /// <summary>
        /// Creates a clone of the current TerrainEffectLow instance.
        /// </summary>
        ///
        /// <returns>
        /// A TerrainEffectLow instance that is a copy of the current instance.
        /// </returns>
        public override Effect Clone()
        {
            // Goes through the protected constructor so the clone keeps this instance's cached
            // matrices and fog range.
            return new TerrainEffectLow(this);
        }
        /// <summary>
        /// Updates the matrix and fog parameters before drawing.
        /// </summary>
        protected override bool OnApply()
        {
            // Each helper takes the current flags and returns the updated set. This result feeds
            // the lighting step, and the final value is stored back so flags that are still
            // pending carry over to the next apply.
            dirtyFlags = this.SetWorldViewProjAndFog(dirtyFlags, ref world, ref view, ref projection,
                                                     ref worldView, true, fogStart, fogEnd, worldViewProjParam, 
                                                     fogVectorParam);

            // Runs after the world-view-projection and fog step and receives the flags that step
            // returned. It is handed world and view plus the world, inverse-transpose and
            // eye-position parameters.
            dirtyFlags = this.SetLightingMatrices(dirtyFlags, ref world, ref view, worldParam,
                                                  worldInverseTransposeParam, eyePositionParam);
            return false;
        }
        #region Fields
        /// <summary>
        /// Matches the suffix on the sampler parameter names looked up in the constructor.
        /// </summary>
        public const string postfix = "Sampler";
        private EffectParameter diffuseColorParam;
        private EffectParameter fogColorParam;
        private EffectParameter fogVectorParam;
        private EffectParameter fresnelExponentParam;
        private EffectParameter fresnelIntensityParam;
        private EffectParameter maskTextureParam;
        private EffectParameter landCoverTexture1Param;
        private EffectParameter landCoverTexture2Param;
        private EffectParameter landCoverTexture3Param;
        private EffectParameter landCoverTexture4Param;
        private EffectParameter landCoverTextureOffset12Param;
        private EffectParameter landCoverTextureOffset34Param;
        private EffectParameter landCoverTextureScale12Param;
        private EffectParameter landCoverTextureScale34Param;
        private EffectParameter landCoverMaskTextureExtentsParam;
        private EffectParameter eyePositionParam;
        private EffectParameter worldParam;
        private EffectParameter worldViewProjParam;
        private EffectParameter worldInverseTransposeParam;

        /// <summary>
        /// Matrices default to identity, so an effect applied before any setter runs still has
        /// defined transforms.
        /// </summary>
        private Matrix world = Matrix.Identity;
        private Matrix view = Matrix.Identity;
        private Matrix projection = Matrix.Identity;
        private Matrix worldView = Matrix.Identity;
        private Vector3 cameraPosition = Vector3.Zero;

        private float fogStart;
        /// <summary>
        /// With fogStart 0, the default fog range is 0 to 1 until FogStart and FogEnd are set.
        /// </summary>
        private float fogEnd = 1;
        
        /// <summary>
        /// Starts as All, so the first OnApply passes every derived value as pending even if no
        /// setter has been called.
        /// </summary>
        private AlvatecFramework.EffectDirtyFlags dirtyFlags = AlvatecFramework.EffectDirtyFlags.All;
        #endregion
        #region Properties
        public Matrix World
        {
            get
            {
                return world;
            }
            set
            {
                world = value;
                // Changing the world matrix invalidates the combined transform, the world-based
                // lighting matrices and the fog values passed with the world matrix.
                dirtyFlags |= AlvatecFramework.EffectDirtyFlags.WorldViewProj | AlvatecFramework.EffectDirtyFlags.World | AlvatecFramework.EffectDirtyFlags.Fog;
            }
        }
        public Matrix View
        {
            get
            {
                return view;
            }
            set
            {
                view = value;
                // A new view also marks the camera position stale. If CameraPosition is set before
                // View, this setter raises that flag again.
                dirtyFlags |= AlvatecFramework.EffectDirtyFlags.WorldViewProj | AlvatecFramework.EffectDirtyFlags.CameraPosition | AlvatecFramework.EffectDirtyFlags.Fog;
            }
        }
        public Matrix Projection
        {
            get
            {
                return projection;
            }
            set
            {
                projection = value;
                // Only the combined transform is marked here. The fog and lighting flags are not
                // raised by a projection change.
                dirtyFlags |= AlvatecFramework.EffectDirtyFlags.WorldViewProj;
            }
        }
        public Vector3 CameraPosition
        {
            get
            {
                return cameraPosition;
            }

            set
            {
                // Writes the eye position straight to the shader and clears the CameraPosition
                // flag. The View setter raises that flag, so this clears it until View is set
                // again.
                cameraPosition = value;
                this.eyePositionParam.SetValue(value);
                dirtyFlags &= ~AlvatecFramework.EffectDirtyFlags.CameraPosition;
            }
        }

        /// <summary>
        /// Fog is always enabled.
        /// </summary>
        public bool FogEnabled
        {
            get { return true; }
            set { new NotSupportedException(); }
        }

        /// <summary>
        /// Sets the fog color.
        /// </summary>
        public Vector3 FogColor
        {
            get
            {
                return fogColorParam.GetValueVector3();
            }
            set
            {
                // Fog color goes directly to the shader parameter and takes no part in dirty-flag
                // tracking.
                fogColorParam.SetValue(value);
            }
        }

        /// <summary>
        /// Gets or sets the fog start distance.
        /// </summary>
        public float FogStart
        {
            get
            {
                return fogStart;
            }
            set
            {
                // Only stored here. OnApply passes fogStart and fogEnd to SetWorldViewProjAndFog.
                fogStart = value;
            }
        }

        /// <summary>
        /// Gets or sets the fog end distance.
        /// </summary>
        public float FogEnd
        {
            get
            {
                return fogEnd;
            }
            set
            {
                fogEnd = value;
            }
        }

        /// <summary>
        /// The getter reads the texture back from the shader parameter, and the setter binds it at
        /// once. The four land-cover texture properties below work the same way.
        /// </summary>
        public Texture2D LandCoverMaskTexture
        {
            get { return maskTextureParam.GetValueTexture2D(); }
            set { maskTextureParam.SetValue(value); }
        }

        public Texture2D LandCoverTexture1
        {
            get { return landCoverTexture1Param.GetValueTexture2D(); }
            set { landCoverTexture1Param.SetValue(value); }
        }

        public Texture2D LandCoverTexture2
        {
            get { return landCoverTexture2Param.GetValueTexture2D(); }
            set { landCoverTexture2Param.SetValue(value); }
        }

        public Texture2D LandCoverTexture3
        {
            get { return landCoverTexture3Param.GetValueTexture2D(); }
            set { landCoverTexture3Param.SetValue(value); }
        }

        public Texture2D LandCoverTexture4
        {
            get { return landCoverTexture4Param.GetValueTexture2D(); }
            set { landCoverTexture4Param.SetValue(value); }
        }
        /// <summary>
        /// This value and the land-cover offset and scale vectors below go directly to their
        /// Vector4 shader parameters, with no caching in fields.
        /// </summary>
        public Vector4 LandCoverMaskTextureExtents
        {
            get { return landCoverMaskTextureExtentsParam.GetValueVector4(); }
            set { landCoverMaskTextureExtentsParam.SetValue(value); }
        }
        public Vector4 LandCoverTextureOffset12
        {
            get { return landCoverTextureOffset12Param.GetValueVector4(); }
            set { landCoverTextureOffset12Param.SetValue(value); }
        }
        public Vector4 LandCoverTextureOffset34
        {
            get { return landCoverTextureOffset34Param.GetValueVector4(); }
            set { landCoverTextureOffset34Param.SetValue(value); }
        }
        public Vector4 LandCoverTextureScale12
        {
            get { return landCoverTextureScale12Param.GetValueVector4(); }
            set { landCoverTextureScale12Param.SetValue(value); }
        }
        public Vector4 LandCoverTextureScale34
        {
            get { return landCoverTextureScale34Param.GetValueVector4(); }
            set { landCoverTextureScale34Param.SetValue(value); }
        }
        /// <summary>
        /// Fresnel intensity and exponent are plain scalar parameters, read and written on the
        /// shader without dirty tracking.
        /// </summary>
        public float FresnelIntensity
        {
            get { return fresnelIntensityParam.GetValueSingle(); }
            set { fresnelIntensityParam.SetValue(value); }
        }
        public float FresnelExponent
        {
            get { return fresnelExponentParam.GetValueSingle(); }
            set { fresnelExponentParam.SetValue(value); }
        }
        /// <summary>
        /// Diffuse color is written immediately to the shader's three-component parameter, and the
        /// getter reads it back from there.
        /// </summary>
        public Vector3 DiffuseColor
        {
            get { return diffuseColorParam.GetValueVector3(); }
            set { diffuseColorParam.SetValue(value); }
        }

        #endregion
    }
}
