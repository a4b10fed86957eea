/*
 * Declares the data holders an aircraft model works with. NodeWrapper pairs a model bone and mesh
 * with a skeleton and saved transform values, and EngineNodeWrapper extends it with an engine node
 * type and two flags. AircraftEffectConfiguration bundles one part's textures, shader features and
 * emissive switches. SpecialActionGroup is a data contract holding a named array of action items
 * plus a position that is not serialized.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public class NodeWrapper
	{
		public Microsoft.Xna.Framework.Graphics.ModelBone ModelBone;
		/// <summary>
		/// Matrix and Quaternion are value types, so these fields hold their own copies, and later
		/// changes to the bone's transform do not alter them.
		/// </summary>
		public Matrix OriginalTransform;
		public Quaternion OriginalRotation;
		public Microsoft.Xna.Framework.Graphics.ModelMesh ModelMesh;
		public Alvatec.Framework.Skeleton Skeleton;

		private object _Tag;
		/// <summary>
		/// Write-only: the stored tag cannot be read back through this class's public members.
		/// </summary>
		public object Tag { set { _Tag = value; } }

		private int _LODINdex;
		/// <summary>
		/// Anyone can read this index, but only code in the same assembly can set it.
		/// </summary>
		public int LODINdex { get { return _LODINdex; } internal set { _LODINdex = value; } }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateTransform(ref Matrix transform)
		{
		}
	}

	public class EngineNodeWrapper : NodeWrapper
	{
		public EngineNodeType NodeType;

		private bool _IsTransparent;
		/// <summary>
		/// Write-only flag, like IsCockpit below; the value lives only in its private backing
		/// field.
		/// </summary>
		public bool IsTransparent { set { _IsTransparent = value; } }

		private bool _IsCockpit;
		public bool IsCockpit { set { _IsCockpit = value; } }
	}

	public class AircraftEffectConfiguration
	{
		public PartType Type;
		public Framework.UberEffectFeatureCollection Features;

		public Microsoft.Xna.Framework.Graphics.Texture2D Albedo;
		public Microsoft.Xna.Framework.Graphics.Texture2D Emissive;
		public Microsoft.Xna.Framework.Graphics.Texture2D GlossOcclusionMetal;
		public Microsoft.Xna.Framework.Graphics.Texture2D Normal;
		public bool EnableEmissive;
		public bool ManualEmissive;
	}

	[System.Runtime.Serialization.DataContract]
	public class SpecialActionGroup
	{
		private string _Name;
		/// <summary>
		/// Serialized by the data contract serializer, which can populate the value even though the
		/// setter is internal.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public string Name
		{
			get
			{
				return _Name;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal set
			{
				_Name = value;
			}
		}

		private SpecialActionItem[] _Actions;
		[System.Runtime.Serialization.DataMember]
		public SpecialActionItem[] Actions
		{
			get
			{
				return _Actions;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal set
			{
				_Actions = value;
			}
		}

		private int _CurrentIndex;
		/// <summary>
		/// Kept out of the serialized form, so a deserialized group starts with _CurrentIndex at 0.
		/// </summary>
		[System.Runtime.Serialization.IgnoreDataMember]
		public int CurrentIndex
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				_CurrentIndex = value;
			}
		}
	}
}
