/*
 * Holds per-frame lighting and fog values derived from an atmosphere, in the vector forms that
 * effect parameters take. Update reads the atmosphere and the global fog quality, then fills the
 * atmosphere color forms and the fog range and thickness. It also picks the sun or the moon as the
 * single light whose vector and colors feed the light0 fields.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Alvatec.InfiniteRunway.Core;

namespace Alvatec.Framework
{
    public class ShadingData
    {
        public Color atmosphereColor = Color.White;
        public Vector3 v3AtmosphereColor = Vector3.Zero;
        public Vector4 v4AtmosphereColor = Vector4.Zero;
        public Vector4 v4AtmosphereLength = Vector4.Zero;

        public Vector3 sunColor = Vector3.One;
        public Vector3 sunVector = Vector3.One;

        public Vector3 moonColor = Vector3.One;
        public Vector3 moonVector = Vector3.UnitY;

        public Vector3 lightColor = Vector3.One;
        public Vector3 lightVector = Vector3.One;

        public Vector4 fogColorAndThickness = Vector4.One;

        public Vector3 fogColor = Vector3.One;
        public Vector2 fogRange = Vector2.Zero;

        /// <summary>
        /// Kept between updates; Update overwrites it only when fog quality is Exponential2.
        /// </summary>
        public float fogThickness = 0.0001f;
        public float fogRet = 0.3f;
        public float fogSky = 0.00001f;
        public float atmosphereVisibility;
        public float atmosphereLength;
        public float fogRatio;

        public Vector3 light0Vector = Vector3.Zero;
        public Vector3 light0DiffuseColor = Vector3.Zero;
        public Vector3 light0SpecularColor = Vector3.Zero;

        public bool dayLight;

        public void Update(Alvatec.InfiniteRunway.Core.IAtmosphere atmosphere)
        {
            var camera = InfiniteRunwayCore.Instance.CurrentCamera;

            var fog = 0.001f;

            var visibility = atmosphere.Visibility;
            atmosphereColor = atmosphere.AtmosphereColor;
            v3AtmosphereColor = atmosphereColor.ToVector3();
            v4AtmosphereColor.X = v3AtmosphereColor.X;
            v4AtmosphereColor.Y = v3AtmosphereColor.Y;
            v4AtmosphereColor.Z = v3AtmosphereColor.Z;
            v4AtmosphereColor.W = 1;

            atmosphereLength = v3AtmosphereColor.Length();
            v4AtmosphereLength.X = atmosphereLength;
            v4AtmosphereLength.Y = atmosphereLength;
            v4AtmosphereLength.Z = atmosphereLength;
            v4AtmosphereLength.W = 1;

            // Fog runs from a fixed 0.001 out to the atmosphere's visibility.
            fogRange.X = fog;
            fogRange.Y = visibility;

            // Clamped to 0..1: a visibility of 7000 gives 1 - 0.2 = 0.8, and any visibility of
            // 35000 or more gives 0.
            fogRatio = Math.Max(Math.Min(1f, 1f - (Math.Min(visibility / 35000f, 1f))), 0f);

            if (InfiniteRunwayCore.Instance.FogQuality == EffectFeature.Fog.Exponential2)
            {
                // Squaring fogResult * visibility cancels the visibility, so for nonzero
                // visibility the thickness comes out as -ln(0.01), about 4.605.
                var fogResult = (float)Math.Sqrt(-Math.Log(0.01f) / Math.Pow(visibility, 2.0));
                fogThickness = (float)Math.Pow(fogResult * visibility, 2.0);
            }

            sunColor = atmosphere.SunColor.ToVector3();
            sunVector = -atmosphere.SunDirection;

            moonColor = atmosphere.MoonColor.ToVector3();
            moonVector = Vector3.UnitY;

            // The sun is the light while its color has a positive green component; otherwise the
            // moon is used, with a fixed straight-up vector.
            var atmoHour = sunColor.Y > 0;

            lightColor = atmoHour ? sunColor : moonColor;
            lightVector = atmoHour ? sunVector : moonVector;

            fogColor = v3AtmosphereColor;

            fogColorAndThickness.X = fogColor.X;
            fogColorAndThickness.Y = fogColor.Y;
            fogColorAndThickness.Z = fogColor.Z;
            fogColorAndThickness.W = fogThickness;

            light0Vector = lightVector;
            light0DiffuseColor = lightColor;

            // This test is stricter than the sun/moon choice above: a sun green of 0.5 still
            // lights with the sun but is not dayLight.
            dayLight = sunColor.Y > 0.75;

            atmosphereVisibility = atmosphere.Visibility;

            // Specular is the light color squared per component, so (0.8, 0.6, 0.4) becomes (0.64,
            // 0.36, 0.16).
            Vector3.Multiply(ref lightColor, ref lightColor, out light0SpecularColor);
        }
    }
}
