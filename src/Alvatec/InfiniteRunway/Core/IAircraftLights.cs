/*
 * Describes a lights subsystem that is also an electrical component and disposable. It exposes
 * named switches for standard light groups and four custom ones, plus arrays of switches and light
 * systems, and is advanced through Update with a float time step.
 */
using System;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IAircraftLights:IElectricalSubSystemComponent, IDisposable
    {
        GenericLightSwitch Navigation { get; }
        GenericLightSwitch Beacon { get; }
		GenericLightSwitch Landing { get; }
        GenericLightSwitch Taxi { get; }
		GenericLightSwitch Strobes { get; }
		GenericLightSwitch Recognition { get; }
		GenericLightSwitch Wing { get; }
		GenericLightSwitch Logo { get; }
    	GenericLightSwitch Cabin { get; }
    	GenericLightSwitch Custom1 { get; }
    	GenericLightSwitch Custom2 { get; }
    	GenericLightSwitch Custom3 { get; }
    	GenericLightSwitch Custom4 { get; }
		GenericLightSwitch[] LightSwitches { get; }
		GenericLightSystem[] Lights { get; }
        void Update(float dt);
    }
}
