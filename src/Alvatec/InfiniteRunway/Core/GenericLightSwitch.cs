/*
 * Electrical switch tagged with a LightType. It inherits the empty per-frame Update of
 * GenericElectricalSwitch, so the only state it adds is that type, which the LightType property
 * reads and sets.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public class GenericLightSwitch : GenericElectricalSwitch
    {
        public GenericLightSwitch(IAircraftSystems aircraftSystems)
            : base(aircraftSystems)
        {
        }

        /// <summary>
        /// Stays LightType.None until the LightType property assigns it.
        /// </summary>
        private LightType lightType = LightType.None;

        public LightType LightType
        {
            get
            {
                return lightType;
            }
            set
            {
                lightType = value;
            }
        }
    }
}
