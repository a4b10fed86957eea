namespace Alvatec.InfiniteRunway.Core
{
    public class GenericLightSwitch : GenericElectricalSwitch
    {
        /// <summary>
        /// Stays LightType.None until the write-only LightType property assigns it.
        /// </summary>
        private LightType lightType = LightType.None;

        public LightType LightType
        {
            set
            {
                lightType = value;
            }
        }
    }
}
