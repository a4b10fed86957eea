namespace Alvatec.InfiniteRunway
{
	using ProtoBuf;

    /// <summary>
    /// No member is 0, so an unset field decodes to a value outside the enum. The gap between 5 and
    /// 12 is deliberate; keep numbers fixed.
    /// </summary>
    [ProtoContract]
    public enum SurfaceType : int
    {
		/// <summary>Asphalt.</summary>
		[ProtoEnum]
		Asphalt = 1,
		/// <summary>Concrete.</summary>
		[ProtoEnum]
		Concrete = 2,
		/// <summary>The scenery editor's name for a new pavement's hard surface.</summary>
		[ProtoEnum]
		Hard = Asphalt,
		/// <summary>Grass.</summary>
		[ProtoEnum]
        Grass = 3,
		/// <summary>Dirt.</summary>
		[ProtoEnum]
		Dirt = 4,
		/// <summary>Gravel.</summary>
		[ProtoEnum]
		Gravel = 5,
        /// <summary>Dry-playa lake-bed.</summary>
		[ProtoEnum]
		DryLakebed = 12,
		/// <summary>Water.</summary>
		[ProtoEnum]
		Water = 13,
		/// <summary>Snow.</summary>
		[ProtoEnum]
		Snow = 14,
		/// <summary>Transparent.</summary>
		[ProtoEnum]
		Transparent = 15,
		/// <summary>Dirty asphalt, its texture repeated twenty times closer.</summary>
		[ProtoEnum]
		Asphalt_Asp_Dirty = 20
    }
}
