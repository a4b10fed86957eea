namespace Alvatec.InfiniteRunway
{
	using ProtoBuf;

	/// <summary>
	/// None is 0, the protobuf default, so an unset field reads as no end identifier lights.
	/// </summary>
	[ProtoContract]
    public enum RunwayEndIdentifierLightType
    {
		/// <summary>None.</summary>
		[ProtoEnum]
		None = 0,
        /// <summary> Omni-Directional Runway EndLight Type </summary>
		[ProtoEnum]
		OmniDirectional = 1,
		/// <summary> Uni-Directional Runway EndLight Type </summary>
		[ProtoEnum]
		UniDirectional = 2,
		[ProtoEnum]
		Flashing = 3
    }
}
