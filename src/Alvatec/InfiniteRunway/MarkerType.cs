namespace Alvatec.InfiniteRunway
{
	using ProtoBuf;

	/// <summary>
	/// Values start at 7, not 0, and are the serialized form; renumbering breaks exchanged data.
	/// </summary>
	[ProtoContract]
	public enum MarkerType
	{
		/// <summary>Marker is for an outer marker.</summary>
		[ProtoEnum]
		Outer = 7,
		/// <summary>Marker is for a middle marker.</summary>
		[ProtoEnum]
		Middle = 8,
		/// <summary>Marker is for an inner marker.</summary>
		[ProtoEnum]
		Inner = 9
	}
}
