/*
 * Holds the values an uber effect draws with, together with a mask of which ones changed. Each
 * setter writes its value into data and ORs the matching Uber.Dirty bit into dirty. Nothing here
 * clears that mask, so whoever uploads the values must reset it through the Dirty property.
 * Definition selects the feature set, and its Features mask is the key the batcher groups parts
 * by.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
	/// <summary> configuration properties! </summary>
	public class UberConfiguration
	{
		/// <summary>
		/// The definition is created with the object and never replaced by this class.
		/// </summary>
		public UberDefinition Definition
		{
			get { return definition; }
		}

		public Uber.Dirty Dirty
		{
			get { return dirty; }
			set { dirty = value; }
		}

		public Microsoft.Xna.Framework.Matrix World
		{
			set { data.world = value; dirty |= Uber.Dirty.World; }
		}

		public Microsoft.Xna.Framework.Matrix WorldInverseTranspose
		{
			set { data.worldInverseTranspose = value; dirty |= Uber.Dirty.WorldInverseTranspose; }
		}

		public Microsoft.Xna.Framework.Matrix WorldViewProj
		{
			set { data.worldViewProj = value; dirty |= Uber.Dirty.WorldViewProj; }
		}

		public Vector3 FogColor
		{
			set { data.fogColor = value; dirty |= Uber.Dirty.FogColor; }
		}

		public void SetFogVector(float fogStart, float fogEnd, ref Microsoft.Xna.Framework.Matrix worldView)
		{
			dirty |= Uber.Dirty.FogVector;

			// Equal start and end would divide by zero. The vector (0,0,0,1) is used instead,
			// which gives a fog amount of 1 for every point.
			if (fogStart == fogEnd)
			{
				data.fogVector.X = 0;
				data.fogVector.Y = 0;
				data.fogVector.Z = 0;
				data.fogVector.W = 1;
				return;
			}

			// The vector dotted with an object-space position (x,y,z,1) gives (viewZ +
			// fogStart)/(fogStart - fogEnd), where viewZ comes from the third column of worldView.
			// With start 10 and end 110, scale is -0.01: a point at viewZ -10 gives 0, and one at
			// -110 gives 1.
			float scale = 1 / (fogStart - fogEnd);

			data.fogVector.X = (worldView.M13) * scale;
			data.fogVector.Y = (worldView.M23) * scale;
			data.fogVector.Z = (worldView.M33) * scale;
			data.fogVector.W = (worldView.M43 + fogStart) * scale;
		}

		public Texture2D AlbedoTexture
		{
			set { data.albedoTexture = value; dirty |= Uber.Dirty.AlbedoTexture; }
		}

		public Texture2D EmissiveTexture
		{
			set { data.emissiveTexture = value; dirty |= Uber.Dirty.EmissiveTexture; }
		}

		public Texture2D GlossOcclusionTexture
		{
			set { data.glossOcclusionTexture = value; dirty |= Uber.Dirty.GlossOcclusionTexture; }
		}

		public Texture2D NormalTexture
		{
			set { data.normalTexture = value; dirty |= Uber.Dirty.NormalTexture; }
		}

		public Texture2D SpecularTexture
		{
			set { data.specularTexture = value; dirty |= Uber.Dirty.SpecularTexture; }
		}

		public TextureCube EnvironmentTexture
		{
			set { data.environmentTexture = value; dirty |= Uber.Dirty.EnvironmentTexture; }
		}

		public Vector4 AlbedoColor
		{
			set { data.albedoColor = value; dirty |= Uber.Dirty.AlbedoColor; }
		}

		public Vector3 AmbientDiffuseColor0
		{
			set { data.ambientDiffuseColor0 = value; dirty |= Uber.Dirty.AmbientDiffuseColor0; }
		}

		public Vector3 AmbientDiffuseColor1
		{
			set { data.ambientDiffuseColor1 = value; dirty |= Uber.Dirty.AmbientDiffuseColor1; }
		}

		public Vector3 AmbientSpecularColor0
		{
			set { data.ambientSpecularColor0 = value; dirty |= Uber.Dirty.AmbientSpecularColor0; }
		}

		public Vector3 AmbientSpecularColor1
		{
			set { data.ambientSpecularColor1 = value; dirty |= Uber.Dirty.AmbientSpecularColor1; }
		}

		public Vector3 EyePosition
		{
			set { data.eyePosition = value; dirty |= Uber.Dirty.EyePosition; }
		}

		public Vector4 SpecularGlossColor
		{
			set { data.specularGlossColor = value; dirty |= Uber.Dirty.SpecularGlossColor; }
		}

		public Vector3 Light0_DiffuseColor
		{
			set { data.light0_DiffuseColor = value; dirty |= Uber.Dirty.Light0_DiffuseColor; }
		}

		public Vector3 Light0_SpecularColor
		{
			set { data.light0_SpecularColor = value; dirty |= Uber.Dirty.Light0_SpecularColor; }
		}

		public Vector3 Light0_Vector
		{
			set { data.light0_Vector = value; dirty |= Uber.Dirty.Light0_Vector; }
		}

		public Vector3 EmissiveColor
		{
			set { data.emissiveColor = value; dirty |= Uber.Dirty.EmissiveColor; }
		}

		/// <summary>
		/// Only adds bits, for example to force values to be sent again. Clearing goes through the
		/// Dirty setter.
		/// </summary>
		public void SetDirty(Uber.Dirty flag)
		{
			dirty |= flag;
		}

		private UberDefinition definition = new UberDefinition();
		private Uber.Dirty dirty;

		/// <summary>
		/// Public field: writing to it directly skips the dirty bits that the setters above keep.
		/// </summary>
		public UberData data = new UberData();
	}
}
