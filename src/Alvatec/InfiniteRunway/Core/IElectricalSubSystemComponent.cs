using System;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IElectricalSubSystemComponent : IDisposable
    {
        float ElectricalLoad { get; set; }

        /// <summary>
        /// PowerSource has this same type, so components can chain one source to the next.
        /// </summary>
        IElectricalSubSystemComponent PowerSource { get; set; }
        float Voltage { get; set; }
        float Amps { get; set; }

        /// <summary>
        /// The least voltage a supply must give to run the component, none unless it says; a bulb
        /// takes any.
        /// </summary>
        float VoltageLimit => 0;
        OverVoltageType OverVoltageType => OverVoltageType.None;

        bool IsOn { get; }

        void Update(float dt);
    }
}
