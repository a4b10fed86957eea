/*
 * Provides a switch subsystem that passes construction to its base and does nothing each update.
 */
namespace Alvatec.InfiniteRunway.Core
{
	public class GenericElectricalSwitch : ElectricalSwitchSubSystem
	{
		public GenericElectricalSwitch(IAircraftSystems aircraftSystems)
			: base(aircraftSystems)
		{
		}

		/// <summary>
		/// The empty body never calls base Update, so no per-frame work runs here.
		/// </summary>
		public override void Update(float dt)
		{
		}
	}
}
