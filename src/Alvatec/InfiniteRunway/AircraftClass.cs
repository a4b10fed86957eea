/*
 * Groups aircraft into engine count, propulsion and size categories, from single-engine piston up
 * to jumbo and regional jets.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{	
	public enum AircraftClass
	{
		SingleEnginePiston,
		MultiEnginePiston,
		SingleEngineTurboProp,
		MultiEngineTurboProp,
		MultiEngineMilitaryTurboProp,
		Warbird,
		MilitaryJet,
		LightJet,
		MediumJet,
		HeavyJet,
		JumboJet,
		RegionalJet
	}
}
