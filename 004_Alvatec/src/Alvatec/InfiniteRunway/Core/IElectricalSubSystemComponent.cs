using System;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IElectricalSubSystemComponent : IDisposable
    {
        float ElectricalLoad { get; }

        /// <summary>
        /// PowerSource has this same type, so components can chain one source to the next.
        /// </summary>
        IElectricalSubSystemComponent PowerSource { get; set; }
        float Voltage { get; }
        float Amps { get; }

        bool IsOn { get; }
    }
}
