namespace Alvatec.InfiniteRunway
{
	using ProtoBuf;

	/// <summary>
	/// Clockwise is 0, so it is the default when the field is absent on the wire.
	/// </summary>
	[ProtoContract]
	public enum WindingOrder
	{
		/// <summary>Buffer vertices in clockwise order.</summary>
		[ProtoEnum]
		Clockwise = 0,
		/// <summary>Buffer vertices in counter-clockwise order.</summary>
		[ProtoEnum]
		CounterClockwise = 1
	}
}
