/*
 * Density levels with explicit values 0 to 8. Each third PropertyName argument is the value minus
 * one, so only None gets -1.
 */
namespace Alvatec.InfiniteRunway {
	using ProtoBuf;
	using Alvatec.InfiniteRunway.UI;

	[ProtoContract]
    public enum LiveAirplaneDensity
	{
		[PropertyName("None", "", -1)]
		[ProtoEnum]
		None = 0,

		[PropertyName("Low", "", 0)]
		[ProtoEnum]
		Low = 1,

		[PropertyName("Medium", "", 1)]
		[ProtoEnum]
		Medium = 2,

		[PropertyName("High", "", 2)]
		[ProtoEnum]
		High = 3,

		[PropertyName("Very High", "", 3)]
		[ProtoEnum]
		VeryHigh = 4,

		[PropertyName("Ultra High (25)", "", 4)]
		[ProtoEnum]
		UltraHigh = 5,

		/// <summary>
		/// Max (6) carries the label "Very High (50)", so a lookup by label and a lookup by member
		/// name find different text.
		/// </summary>
		[PropertyName("Very High (50)", "", 5)]
		[ProtoEnum]
		Max = 6,

		[PropertyName("Super High (100)", "", 6)]
		[ProtoEnum]
		Insane = 7,

		[PropertyName("Too High (200)", "", 7)]
		[ProtoEnum]
		Ludicrous = 8
	}
}
