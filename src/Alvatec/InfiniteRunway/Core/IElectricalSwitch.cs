/*
 * A switch with two separately settable flags, IsSwitchOn and IsOn, which registers the subsystems
 * it powers.
 */
namespace Alvatec.InfiniteRunway.Core
{
    public interface IElectricalSwitch
    {
        bool IsSwitchOn { get; set; }
        bool IsOn { get; set; }

        void AddPoweredSubSystem(IElectricalSubSystemComponent subsystem);

        void Update(float dt);
    }
}
