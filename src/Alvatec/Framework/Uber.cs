/*
 * Groups the shader feature options of one uber effect. Features is a bit mask with one bit per
 * option. Each per-category enum below maps its options onto those same bits, so one choice per
 * category can be cast to int and OR'd into a Features value. Dirty is a separate bit mask that
 * records which configuration values have changed.
 */
using System;

namespace Alvatec.Framework
{
	public static class Uber
	{
		[Flags]
		public enum Features
		{
			None = 0,
			/// <summary>
			/// All is -1, which sets every bit of the int, including bits that no option uses.
			/// </summary>
			All = -1,

			DirDiff_Color = 1 << 0,
			DirDiff_Lambert = 1 << 1,
			/// <summary>
			/// Off is another name for 0, the same value as None, and sets no bit.
			/// </summary>
			Off = 0,

			DirSpec_Phong = 1 << 2,
			DirSpec_Blinn = 1 << 3,
			DirSpec_Cook = 1 << 4,

			AmbDiff_Color = 1 << 5,
			AmbDiff_Hemi = 1 << 6,
			AmbDiff_Map = 1 << 7,

			AmbSpec_Color = 1 << 8,
			AmbSpec_Hemi = 1 << 9,
			AmbSpec_Map = 1 << 10,

			AlbedoColor = 1 << 11,
			AlbedoMap = 1 << 12,

			EmissiveColor = 1 << 13,
			EmissiveMap = 1 << 14,

			NormalFace = 1 << 15,
			NormalMap = 1 << 16,

			SpecularColor = 1 << 17,
			SpecularMap = 1 << 18,

			GlossColor = 1 << 19,
			GlossMap = 1 << 20,

			OcclusionMap = 1 << 21,

			FogLinear = 1 << 22,

			DirReflectivity = 1 << 23,
		}

		public enum Fog
		{
			FOG_OFF = 0,
			FOG_LINEAR = (int)Features.FogLinear
		}

		public enum DirDiffuse
		{
			/// <summary>
			/// In each category enum, the OFF member is 0 and every other member reuses its
			/// Features bit, so casting a choice to Features gives the exact bit to OR in. For
			/// example, DIR_SPEC_BLINN is 1 &lt;&lt; 3, which is 8.
			/// </summary>
			DIR_DIFF_OFF = 0,
			DIR_DIFF_COL = (int)Features.DirDiff_Color,
			DIR_DIFF_LAMBERT = (int)Features.DirDiff_Lambert
		}

		public enum DirSpecular
		{
			DIR_SPEC_OFF = 0,
			DIR_SPEC_PHONG = (int)Features.DirSpec_Phong,
			DIR_SPEC_BLINN = (int)Features.DirSpec_Blinn,
			DIR_SPEC_COOK = (int)Features.DirSpec_Cook,
		}

		public enum AmbDiffuse
		{
			AMB_DIFF_OFF = 0,
			AMB_DIFF_COL = (int)Features.AmbDiff_Color,
			AMB_DIFF_HEMI = (int)Features.AmbDiff_Hemi,
			AMB_DIFF_MAP = (int)Features.AmbDiff_Map
		}

		public enum AmbSpecular
		{
			AMB_SPEC_OFF = 0,
			AMB_SPEC_COL = (int)Features.AmbSpec_Color,
			AMB_SPEC_HEMI = (int)Features.AmbSpec_Hemi,
			AMB_SPEC_MAP = (int)Features.AmbSpec_Map
		}

		public enum Albedo
		{
			ALBEDO_OFF = 0,
			ALBEDO_COL = (int)Features.AlbedoColor,
			ALBEDO_MAP = (int)Features.AlbedoMap
		}

		public enum Emissive
		{
			EMISS_OFF = 0,
			EMISS_COL = (int)Features.EmissiveColor,
			EMISS_MAP = (int)Features.EmissiveMap,
		}

		public enum Normal
		{
			NORMAL_OFF = 0,
			NORMAL_FACE = (int)Features.NormalFace,
			NORMAL_MAP = (int)Features.NormalMap,
		}

		public enum Specular
		{
			SPEC_OFF = 0,
			SPEC_COL = (int)Features.SpecularColor,
			SPEC_MAP = (int)Features.SpecularMap,
		}

		public enum Gloss
		{
			GLOSS_OFF = 0,
			GLOSS_COL = (int)Features.GlossColor,
			GLOSS_MAP = (int)Features.GlossMap,
		}

		public enum Occlusion
		{
			OCCLU_OFF = 0,
			OCCLU_MAP = (int)Features.OcclusionMap
		}

		public enum PsVersion
		{
			/// <summary>
			/// Unlike the other category enums, these values are plain indices 0 and 1, not
			/// Features bits.
			/// </summary>
			ps_2_0 = 0,
			ps_3_0 = 1
		}

		public enum Debug
		{
			DEBUG_ON = 0,
			DEBUG_OFF = 0
		}

		/// <summary>
		/// There is one bit per settable configuration value. A setter ORs in its bit, so several
		/// changes add up until the mask is reset. All is -1 and marks every bit.
		/// </summary>
		[Flags]
		public enum Dirty
		{
			None = 0,
			All = -1,

			World = 1 << 0,
			WorldInverseTranspose = 1 << 1,
			WorldViewProj = 1 << 2,

			FogColor = 1 << 3,
			FogVector = 1 << 4,

			EyePosition = 1 << 5,

			Color = 1 << 6,
			Alpha = 1 << 7,

			AlbedoColor = 1 << 8,

			AlbedoTexture = 1 << 9,
			EmissiveTexture = 1 << 10,
			GlossOcclusionTexture = 1 << 11,
			NormalTexture = 1 << 12,
			SpecularTexture = 1 << 13,
			EnvironmentTexture = 1 << 14,

			AmbientDiffuseColor0 = 1 << 15,
			AmbientDiffuseColor1 = 1 << 16,

			AmbientSpecularColor0 = 1 << 17,
			AmbientSpecularColor1 = 1 << 18,

			EmissiveColor = 1 << 19,
			EmissiveIntensity = 1 << 20,

			SpecularGlossColor = 1 << 21,

			Light0_DiffuseColor = 1 << 22,
			Light0_SpecularColor = 1 << 23,
			Light0_Vector = 1 << 24,
		}
	}
}
