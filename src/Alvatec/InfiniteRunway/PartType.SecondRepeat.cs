/*
 * Part kinds where Count, at 6, equals the number of members declared before it.
 */
namespace Alvatec.InfiniteRunway {
	public enum PartType {
		Body,
		Cockpit,
		Wheel,
		Blade,
		Mate,
        Instruments,
		Count
	}
}
