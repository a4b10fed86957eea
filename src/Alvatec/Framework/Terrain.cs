/*
 * Sky and terrain effects choose a shader technique from a 64-bit feature key. Each feature
 * collection's static constructor registers precision with a declaration named for a shader header
 * and adds its feature sections to it. The properties then pack enum or boolean values into those
 * sections of the instance's key. Apply hands Features.Key to the base Apply, and OnApply sets the
 * technique matching that key and declaration before the base OnApply runs. EffectBinding pairs a
 * parameter with float data, and GetIndex finds a parameter's position by name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Alvatec.Framework
{
	public class SkyEffect : CommonEffect
	{
		/// <summary>
		/// Features is a struct field, so setting a property through this field changes the key in
		/// place, while setting it on a copied value leaves this effect unchanged.
		/// </summary>
		public SkyEffectFeatureCollection Features;

		public SkyEffect(string name, Effect source) : base(name, source)
		{
		}

		public override void Apply(GraphicsDevice device)
		{
			Apply(device, Features.Key);
		}

		protected override void OnApply()
		{
			// The technique is switched before the base applies, so a change takes effect now.
			SetTechnique(Features.Key, SkyEffectFeatureCollection.Declaration);

			base.OnApply();
		}
	}

	public class TerrainEffect : CommonEffect
	{
		public TerrainEffectFeatureCollection Features;

		public TerrainEffect(string name, Effect source) : base(name, source)
		{
		}

		public override void Apply(GraphicsDevice device)
		{
			Apply(device, Features.Key);
		}

		protected override void OnApply()
		{
			SetTechnique(Features.Key, TerrainEffectFeatureCollection.Declaration);

			base.OnApply();
		}
	}

	public struct SkyEffectFeatureCollection
	{
		public static EffectFeatureCollection Declaration;

		/// <summary>
		/// Sections are static and shared by every instance; each instance holds only its own key.
		/// </summary>
		static BitVector64.Section fog;
		static BitVector64.Section atmosphere;
		static BitVector64.Section aerial;

		/// <summary>
		/// In a default struct the key starts zeroed, so every feature reads as its zero value
		/// until it is set.
		/// </summary>
		BitVector64 key;

		public BitVector64 Key { get { return key; } }

		/// <summary>
		/// The body is empty; calling it runs the static constructor, so Declaration is filled
		/// before other code reads it.
		/// </summary>
		public static void Touch() { }

		static SkyEffectFeatureCollection()
		{
			Declaration = new EffectFeatureCollection("Sky.fxh");

			Declaration.RegFeature(EffectFeatureCollection.Precision);

			fog = Declaration.AddFeature(EffectFeatureCollection.Fog);
			atmosphere = Declaration.AddFeature(EffectFeatureCollection.Atmosphere);
			aerial = Declaration.AddFeature(EffectFeatureCollection.Aerial);
		}

		public EffectFeature.Fog Fog { get { return (EffectFeature.Fog)key[fog]; } set { key[fog] = (int)value; } }
		public EffectFeature.Atmosphere Atmosphere { get { return (EffectFeature.Atmosphere)key[atmosphere]; } set { key[atmosphere] = (int)value; } }
		public EffectFeature.Aerial Aerial { get { return (EffectFeature.Aerial)key[aerial]; } set { key[aerial] = (int)value; } }
	}

	public struct TerrainEffectFeatureCollection
	{
		public static EffectFeatureCollection Declaration;

        static BitVector64.Section depthOutput;
		static BitVector64.Section insideAtm;
		static BitVector64.Section fog;
		static BitVector64.Section depth;
		static BitVector64.Section atmosphere;
		static BitVector64.Section aerial;
		static BitVector64.Section ocean;

        BitVector64 key;

        public BitVector64 Key { get { return key; } }

		static TerrainEffectFeatureCollection()
		{
			Declaration = new EffectFeatureCollection("Terrain.fxh");

			Declaration.RegFeature(EffectFeatureCollection.Precision);

            depthOutput = Declaration.AddFeature(EffectFeatureCollection.DepthOutput);
            // These two booleans are declared by name and type instead of through a shared feature
            // constant.
            insideAtm = Declaration.AddFeature("x_InsideAtm", EffectFeatureCollection.Boolean);
            fog = Declaration.AddFeature(EffectFeatureCollection.Fog);
			depth = Declaration.AddFeature(EffectFeatureCollection.Depth);
			atmosphere = Declaration.AddFeature(EffectFeatureCollection.Atmosphere);
			aerial = Declaration.AddFeature(EffectFeatureCollection.Aerial);
			ocean = Declaration.AddFeature("x_Ocean", EffectFeatureCollection.Boolean);
		}

		/// <summary>
		/// Like the sky collection's Touch, calling this forces the static constructor to build
		/// Declaration.
		/// </summary>
		public static void Touch() { }

        public EffectFeature.DepthOutput DepthOutput { get { return (EffectFeature.DepthOutput)key[depthOutput]; } set { key[depthOutput] = (int)value; } }
		/// <summary>
		/// The section holds 1 or 0, and the getter treats only 1 as true.
		/// </summary>
		public bool InsideAtmosphere { get { return (int)key[insideAtm] == 1; } set { key[insideAtm] = value ? 1 : 0; } }
		public EffectFeature.Fog Fog { get { return (EffectFeature.Fog)key[fog]; } set { key[fog] = (int)value; } }
		public EffectFeature.Depth Depth { get { return (EffectFeature.Depth)key[depth]; } set { key[depth] = (int)value; } }
		public EffectFeature.Aerial Aerial { get { return (EffectFeature.Aerial)key[aerial]; } set { key[aerial] = (int)value; } }
		public EffectFeature.Atmosphere Atmosphere { get { return (EffectFeature.Atmosphere)key[atmosphere]; } set { key[atmosphere] = (int)value; } }
		public bool Ocean { get { return (int)key[ocean] == 1; } set { key[ocean] = value ? 1 : 0; } }
	}

	public struct EffectBinding
	{
		public EffectParameter parameter;
		/// <summary>
		/// The floats handed to the parameter as its data, and their size in bytes.
		/// </summary>
		public float[] data;
		public int size;

		/// <summary>
		/// Names are compared with case-sensitive ordinal equality and the loop returns the first
		/// match, so duplicate names resolve to the lowest index.
		/// </summary>
		public static int GetIndex(Effect source, string name)
		{
			for (int count = source.Parameters.Count, ax = 0; ax < count; ++ax)
				if (source.Parameters[ax].Name == name)
					return ax;

			// No match yields int.MaxValue rather than a negative value, so callers must check for
			// it before indexing.
			return int.MaxValue;
		}
	}
}
