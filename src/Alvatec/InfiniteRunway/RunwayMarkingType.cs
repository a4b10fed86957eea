namespace Alvatec.InfiniteRunway
{
	using ProtoBuf;

	/// <summary>
	/// The UK variants are separate values rather than a flag, so consumers must handle all five
	/// non-None kinds. Keep the numbers fixed for serialized data.
	/// </summary>
	[ProtoContract]
    public enum RunwayMarkingType
    {
		/// <summary>None.</summary>
		[ProtoEnum]
		None = 0,
		/// <summary>Visual runway markings.</summary>
		[ProtoEnum]
		Visual = 1,
		/// <summary> Non-Precision Approach Runway Markings. </summary>
		[ProtoEnum]
		NonPrecisionApproach = 2,
		/// <summary> Precision Approach Runway Markings. </summary>
		[ProtoEnum]
		PrecisionApproach = 3,
		/// <summary> Non-Precision Approach UK Runway Markings. </summary>
		[ProtoEnum]
		NonPrecisionApproachUK = 4,
		/// <summary> Precision Approach UK Runway Markings. </summary>
		[ProtoEnum]
		PrecisionApproachUK = 5,
		/// <summary>The scenery editor's names for the same kinds.</summary>
		[ProtoEnum]
		NonPrecision = NonPrecisionApproach,
		[ProtoEnum]
		PrecisionNonInstrument = NonPrecisionApproach,
		[ProtoEnum]
		Precision = PrecisionApproach,
		[ProtoEnum]
		UkNonPrecision = NonPrecisionApproachUK,
		[ProtoEnum]
		UkPrecision = PrecisionApproachUK
    }
}
