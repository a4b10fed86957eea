/*
 * A battery with voltage, load, current and amp-hour values. It registers powered subsystems
 * through AddPoweredSubSystem and advances with Update(dt).
 */
namespace Alvatec.InfiniteRunway.Core
{
    public interface IBattery
    {
        float Voltage { get; set; }
        float ElectricalLoad { get; set; }
        float Amps { get; set; }
        float AmpsHr { get; set; }

        void AddPoweredSubSystem(IElectricalSubSystemComponent subsystem);

        void Update(float dt);
    }
}
