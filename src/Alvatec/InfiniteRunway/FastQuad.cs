/*
 * Holds the index list for a quad of four corners. The geometry constructor fills a static
 * six-entry array once, and every FastQuad shares it. Destroy, FillVertices and Render have empty
 * bodies.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class FastQuad
	{
		/// <summary>
		/// Stays null until the first FastQuad is built with the geometry constructor; the
		/// parameterless one never fills it.
		/// </summary>
		public static short[] Indices;

		public FastQuad()
		{ }

		public FastQuad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
		{
			if (Indices == null)
			{
				Indices = new short[6];

				Indices[0] = 0;
				Indices[1] = 1;
				Indices[2] = 2;
				Indices[3] = 0;
				Indices[4] = 2;
				Indices[5] = 3;
			}
		}

		internal void Destroy()
		{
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
		}
	}
}
