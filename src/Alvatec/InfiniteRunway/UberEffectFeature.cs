/*
 * Nested enums name the selectable modes for each input of a layered surface effect, covering
 * albedo, ambient and direct lighting, emission, gloss, metal, normals, occlusion and up vector.
 */
namespace Alvatec.InfiniteRunway
{
	public static class UberEffectFeature
	{
		public enum Albedo
		{
			/// <summary>
			/// Every enum here gives Off the value 0, so a default-initialized field of any of them
			/// starts switched off.
			/// </summary>
			Off = 0,
			Uniform = 1,
			Map = 2,
			MapUniform = 3,
			MapTx = 4,
			MapDot = 5,
		}

		public enum AmbientDiffuse
		{
			Off = 0,
			Color = 1,
			Hemi = 2,
		}

		public enum AmbientSpecular
		{
			Off = 0,
			Color = 1,
			Hemi = 2,
			Cube = 3,
			CubeGloss = 4,
		}

		public enum DirectDiffuse
		{
			Off = 0,
			Lambert = 1,
		}

		public enum DirectSpecular
		{
			Off = 0,
			Blinn = 1,
		}

		public enum Emissive
		{
			Off = 0,
			Uniform = 1,
			Map = 2,
			Map_VertexColor = 3,
		}

		public enum Gloss
		{
			Off = 0,
			Uniform = 1,
			Map = 2,
		}

		public enum Metal
		{
			Off = 0,
			Uniform = 1,
			Map = 2,
		}

		public enum Normal
		{
			Off = 0,
			Uniform = 1,
			Vertex = 2,
			Pixel = 3,
			Map = 4,
		}

		public enum Occlusion
		{
			Off = 0,
			Map = 1,
		}

		public enum Up
		{
			Off = 0,
			Uniform = 1,
			Vertex = 2,
			Pixel = 3,
		}
	}
}
