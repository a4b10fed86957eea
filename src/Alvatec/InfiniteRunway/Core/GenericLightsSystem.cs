/*
 * Builds a lighting tree on an electrical bus: for each light type it creates one switch and
 * registers it as a powered subsystem of this bus. Each switch then gets one light system of the
 * same type, registered as that switch's own powered subsystem. The switches are exposed both as
 * named properties and through LightSwitches, and the light systems through Lights, with Lights[i]
 * belonging to LightSwitches[i]. The bus sets its own switch on only as the last step of
 * construction, after the whole tree is attached.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
	public class GenericLightsSystem : ElectricalBus, IAircraftLights
	{
		public GenericLightSwitch Navigation { get; private set; }
		public GenericLightSwitch Beacon { get; private set; }
		public GenericLightSwitch Landing { get; private set; }
		public GenericLightSwitch Taxi { get; private set; }
		public GenericLightSwitch Strobes { get; private set; }
		public GenericLightSwitch Recognition { get; private set; }
		public GenericLightSwitch Wing { get; private set; }
		public GenericLightSwitch Logo { get; private set; }
		public GenericLightSwitch Cockpit { get; private set; }
		public GenericLightSwitch Cabin { get; private set; }
		public GenericLightSwitch Custom1 { get; private set; }
		public GenericLightSwitch Custom2 { get; private set; }
		public GenericLightSwitch Custom3 { get; private set; }
		public GenericLightSwitch Custom4 { get; private set; }

		/// <summary>
		/// Holds all fourteen switches in creation order, Navigation first and Custom4 last; the
		/// wiring loop below walks this order.
		/// </summary>
		public GenericLightSwitch[] LightSwitches { get; private set; }
		/// <summary>
		/// Runs parallel to LightSwitches: the light at index i was created for, and attached
		/// under, the switch at the same index.
		/// </summary>
		public GenericLightSystem[] Lights { get; private set; }

		#region constructor
		public GenericLightsSystem (IAircraftSystems systems)
			: base (systems)
		{
			List<GenericLightSwitch> switches = new List<GenericLightSwitch> ();
			List<GenericLightSystem> lightSystems = new List<GenericLightSystem> ();
			Navigation = new GenericLightSwitch (systems) { LightType = LightType.Navigation};
			switches.Add (Navigation);
			Beacon = new GenericLightSwitch (systems) { LightType = LightType.Beacon};
			switches.Add (Beacon);
			Landing = new GenericLightSwitch (systems) { LightType = LightType.Landing};
			switches.Add (Landing);
			Taxi = new GenericLightSwitch (systems) { LightType = LightType.Taxi};
			switches.Add (Taxi);
			Strobes = new GenericLightSwitch (systems) { LightType = LightType.Strobes};
			switches.Add (Strobes);
			Recognition = new GenericLightSwitch (systems) { LightType = LightType.Recognition};
			switches.Add (Recognition);
			Wing = new GenericLightSwitch (systems) { LightType = LightType.Wing};
			switches.Add (Wing);
			Logo = new GenericLightSwitch (systems) { LightType = LightType.Logo};
			switches.Add (Logo);
			Cockpit = new GenericLightSwitch (systems) { LightType = LightType.Cockpit};
			switches.Add (Cockpit);
			Cabin = new GenericLightSwitch (systems) { LightType = LightType.Cabin};
			switches.Add (Cabin);
			Custom1 = new GenericLightSwitch (systems) { LightType = LightType.Custom1};
			switches.Add (Custom1);
			Custom2 = new GenericLightSwitch (systems) { LightType = LightType.Custom2};
			switches.Add (Custom2);
			Custom3 = new GenericLightSwitch (systems) { LightType = LightType.Custom3};
			switches.Add (Custom3);
			Custom4 = new GenericLightSwitch (systems) { LightType = LightType.Custom4};
			switches.Add (Custom4);
			// The array is taken before the loop, so the loop and the public property see the same
			// fourteen switches in the same order.
			LightSwitches = switches.ToArray ();

			GenericLightSystem lightSystem;
			foreach (GenericLightSwitch s in LightSwitches) {
				// Each switch hangs directly off this bus, and each light hangs off its switch
				// rather than off the bus.
				AddPoweredSubSystem (s);
				// The light takes its LightType from its switch, so every switch and its light
				// always agree on the type.
				lightSystem = new GenericLightSystem (systems) { LightType = s.LightType };
				s.AddPoweredSubSystem (lightSystem);
				lightSystems.Add (lightSystem);
			}
			Lights = lightSystems.ToArray ();

			// Set only once every switch and light is attached, so the tree is complete when the
			// bus comes on.
			IsSwitchOn = true;
		}
		#endregion

		public void Dispose ()
		{
		}
	}
}
