/*
 * Stores what a textured quad needs to be drawn, all through write-only properties: one or two
 * textures, a weight for the second, an effect, alpha and side flags, a scale and a world matrix.
 * The Render overloads store the world matrix when one is passed and then call RenderInternal. The
 * geometry constructor builds the quad's six indices.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class Quad
	{
		/// <summary>
		/// Per instance, unlike the static index arrays of FastQuad and LightQuad, so only the
		/// geometry constructor fills it and the other constructors leave it null.
		/// </summary>
		public short[] Indexes = null;

		private Texture2D texture = null;
		private Texture2D texture2 = null;

		private float texture2Mult;

		/// <summary>
		/// Setting Texture clears the dual-texture flag and Texture2 sets it, so the last one
		/// written decides; setting Texture2 and then Texture leaves IsUsingDualTexture false.
		/// </summary>
		public Texture2D Texture
		{
			set
			{
				texture = value;

				IsUsingDualTexture = false;
			}
		}
		public Texture2D Texture2
		{
			set
			{
				texture2 = value;

				IsUsingDualTexture = true;
			}
		}
		public float Texture2Mult
		{
			set { texture2Mult = value; }
		}

		private Effect quadEffect = null;

		private bool enableAlpha = false;

		public bool EnableAlpha { set { enableAlpha = value; } }

		protected Matrix _scaleMatrix;

		public Vector3 Scale
		{
			set { _scaleMatrix = Matrix.CreateScale(value); }
		}

		private Matrix worldMatrix = Matrix.Identity;

		public Matrix WorldMatrix
		{
			set { worldMatrix = value; }
		}

		private bool doubleSided;

		public bool DoubleSided
		{
			set { doubleSided = value; }
		}

		public Effect Effect
		{
			set
			{
				quadEffect = value;
			}
		}

		/// <summary>
		/// Also set by the Quad(bool) constructor, before any texture is assigned.
		/// </summary>
		public bool IsUsingDualTexture { get; private set; } = false;

		public Quad()
		{ }

		public Quad(bool dualTexture)
		{
			IsUsingDualTexture = dualTexture;
		}

		public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
		{
			if (Indexes == null)
			{
				// Two triangles, 0-1-2 and 0-2-3, share the 0–2 diagonal to cover the four
				// corners.
				Indexes = new short[6];

				Indexes[0] = 0;
				Indexes[1] = 1;
				Indexes[2] = 2;
				Indexes[3] = 0;
				Indexes[4] = 2;
				Indexes[5] = 3;
			}
		}

		internal void Destroy()
		{
		}

		#region Rendering

		public void UpdateVertices()
		{
		}

		private void FillVertices()
		{
		}

		public void SetEnvironmentParameters()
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

		/// <summary>
		/// Each overload that takes a world matrix stores it, so a later parameterless Render draws
		/// with the same matrix.
		/// </summary>
		public void Render(ref Matrix world, ref Matrix projection, ref Matrix view)
		{
			worldMatrix = world;

			RenderInternal();
		}

		public void Render(ref Matrix world, ref Matrix projection)
		{
			worldMatrix = world;

			RenderInternal();
		}

		public void Render(Matrix world)
		{
			worldMatrix = world;

			RenderInternal();
		}

		private void RenderInternal()
		{
		}

		#endregion
	}
}
