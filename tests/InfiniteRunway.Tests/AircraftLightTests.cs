using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Xunit;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// A wing strobe on the aircraft's model is switched by the strobe lights switch (the
    /// electrical_switch instrument the EICAS reads), powered from a 28 V bus: switched on it
    /// flashes (on 0.25 s, off 1 s), switched off it stays dark.
    /// </summary>
    [Collection("Aircraft")]
    public class AircraftLightTests
    {
        [Fact]
        public void StrobeFlashesWhileItsSwitchIsOn()
        {
            const string bus = "aircraft/0/systems/electrical_bus/test_bus";
            const string strobeSwitch = "aircraft/0/systems/electrical_switch/strobe_lights_switch";
            InstrumentHandle handle = (InstrumentHandle)2047;
            StateManager.Register(bus + "/voltage", () => 28f, null);
            ElectricalSwitch.Create(handle, strobeSwitch, new[] { bus });
            try
            {
                AircraftLight light = new AircraftLight(new UserAircraft(), AircraftLightingType.Strobe, -1, -1, -1);
                StateManager.SetValue(StateManager.GetHandle(strobeSwitch + "/state"), (int)SwitchState.On);
                StateManager.SubmitSets();
                ElectricalSwitch.Update(handle, null, null, 0, 0);

                light.Update(0.1f);
                Assert.True(light.IsOn);
                light.Update(0.3f);
                Assert.False(light.IsOn);
                light.Update(0.5f);
                Assert.False(light.IsOn);
                light.Update(0.5f);
                Assert.True(light.IsOn);

                StateManager.SetValue(StateManager.GetHandle(strobeSwitch + "/state"), (int)SwitchState.Off);
                StateManager.SubmitSets();
                ElectricalSwitch.Update(handle, null, null, 0, 0);
                light.Update(2f);
                light.Update(2f);
                Assert.False(light.IsOn);
            }
            finally
            {
                ElectricalSwitch.Destroy(handle);
                StateManager.Unregister(strobeSwitch + "/voltage");
                StateManager.Unregister(strobeSwitch + "/amp_draw");
                StateManager.Unregister(bus + "/voltage");
            }
        }
    }
}
