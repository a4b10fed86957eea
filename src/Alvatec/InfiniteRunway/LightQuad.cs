/*
 * Keeps the settings for drawing a light quad. Write-only properties store a scale matrix, a world
 * matrix, a side mode and a shared effect. The geometry constructor fills one static index array
 * that every instance uses. Both Render overloads end by calling RenderInternal; the parameterless
 * one first splits the stored world matrix into scale, rotation and translation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
	public partial class LightQuad
	{
		/// <summary>
		/// Static: filled by the first geometry constructor and shared by every LightQuad; the
		/// parameterless constructor leaves it null.
		/// </summary>
		private static short[] Indexes = null;
		private static Texture2D texture = null;
		protected Matrix _scaleMatrix;
		private Matrix worldMatrix = Matrix.Identity;

		private bool doubleSided;


		private static BasicEffect quadEffect;
		private static VertexDeclaration vertexDeclaration;

		private static Texture2D Texture
		{
			set
			{
				texture = value;
			}
		}

		public Vector3 Scale
		{
			set { _scaleMatrix = Matrix.CreateScale(value); }
		}
		public Matrix WorldMatrix
		{
			set { worldMatrix = value; }
		}
		public bool DoubleSided
		{
			set { doubleSided = value; }
		}

		/// <summary>
		/// Static, so the effect set here is the one every LightQuad holds.
		/// </summary>
		public static BasicEffect Effect
		{
			set { quadEffect = value; }
		}

		public LightQuad()
		{ }

		public LightQuad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
		{
			if (Indexes == null)
			{
				Indexes = new short[6];

				// Two triangles, 0-1-2 and 0-2-3, share the 0–2 diagonal to cover the four
				// corners.
				Indexes[0] = 0;
				Indexes[1] = 1;
				Indexes[2] = 2;
				Indexes[3] = 0;
				Indexes[4] = 2;
				Indexes[5] = 3;
			}
		}

		public void UpdateVertices()
		{
			FillVertices();
		}

		private void FillVertices()
		{

		}

		public void Render()
		{
			Vector3 scale = Vector3.Zero;
			Vector3 translation = Vector3.Zero;
			Quaternion rotation = Quaternion.Identity;

			worldMatrix.Decompose(out scale, out rotation, out translation);

			RenderInternal();
		}

		public void Render(Matrix world)
		{
			RenderInternal();
		}

		internal void Destroy()
		{
		}
	}
}
