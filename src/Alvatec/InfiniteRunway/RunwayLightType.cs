namespace Alvatec.InfiniteRunway
{
	using ProtoBuf;

	/// <summary>
	/// Each explicit value is what protobuf writes, so an existing number must never be reused or
	/// changed; add new systems with fresh numbers. None is 0, which is what an absent field
	/// decodes to.
	/// </summary>
	[ProtoContract]
    public enum RunwayLightType
    {
		/// <summary>None.</summary>
		[ProtoEnum]
		None = 0,
		/// <summary>Runway approach lighting; ALSF-I.</summary>
		[ProtoEnum]
		ALSF1 = 1,
		/// <summary>Runway approach lighting; ALSF-II.</summary>
		[ProtoEnum]
		ALSF2 = 2,
		/// <summary>Runway approach lighting; CL-275.</summary>
		[ProtoEnum]
		Calvert = 3,
		/// <summary>Runway approach lighting; Calvert I,L.</summary>
		[ProtoEnum]
		CalvertIL = 4,
		/// <summary>Runway approach lighting; SSALR.</summary>
		[ProtoEnum]
		SSALR = 5,
		/// <summary>Runway approach lighting; SSALF.</summary>
		[ProtoEnum]
		SSALF = 6,
		/// <summary>Runway approach lighting; SALS.</summary>
		[ProtoEnum]
		SALS = 7,
		/// <summary>Runway approach lighting; MALSR.</summary>
		[ProtoEnum]
		MALSR = 8,
		/// <summary>Runway approach lighting; MALSF.</summary>
		[ProtoEnum]
		MALSF = 9,
		/// <summary>Runway approach lighting; MALS.</summary>
		[ProtoEnum]
		MALS = 10,
		/// <summary>Runway approach lighting; ODALS.</summary>
		[ProtoEnum]
		ODALS = 11,
		/// <summary>Runway approach lighting; RAIL.</summary>
		[ProtoEnum]
		RAIL = 12
    }
}
