using System;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Xunit;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// Lights on the aircraft's model are switched by its light switches (the electrical_switch
    /// instruments the EICAS reads), here powered from a 28 V bus. A wing strobe flashes 0.25 s in
    /// 1.25 s while its switch is on and stays dark when it is off; a Boeing 737-800's beacon
    /// flashes by the 737's own timer, 0.3 s on and 0.3 s off.
    /// </summary>
    [Collection("Aircraft")]
    public class AircraftLightTests
    {
        const string Bus = "aircraft/0/systems/electrical_bus/test_bus";
        const InstrumentHandle Handle = (InstrumentHandle)2047;

        static void WithSwitch(string lights, Action<Action<SwitchState>> test)
        {
            string name = "aircraft/0/systems/electrical_switch/" + lights + "_lights_switch";
            StateManager.Register(Bus + "/voltage", () => 28f, null);
            ElectricalSwitch.Create(Handle, name, new[] { Bus });
            try
            {
                test(state =>
                {
                    StateManager.SetValue(StateManager.GetHandle(name + "/state"), (int)state);
                    StateManager.SubmitSets();
                    ElectricalSwitch.Update(Handle, null, null, 0, 0);
                });
            }
            finally
            {
                ElectricalSwitch.Destroy(Handle);
                StateManager.Unregister(name + "/voltage");
                StateManager.Unregister(name + "/amp_draw");
                StateManager.Unregister(Bus + "/voltage");
            }
        }

        [Fact]
        public void StrobeFlashesWhileItsSwitchIsOn()
        {
            WithSwitch("strobe", setSwitch =>
            {
                AircraftLight light = new AircraftLight(new UserAircraft(), AircraftLightingType.Strobe, -1, -1, -1);
                setSwitch(SwitchState.On);
                light.Update(0.1f);
                Assert.True(light.IsOn);
                light.Update(0.3f);
                Assert.False(light.IsOn);
                light.Update(0.5f);
                Assert.False(light.IsOn);
                light.Update(0.5f);
                Assert.True(light.IsOn);

                setSwitch(SwitchState.Off);
                light.Update(2f);
                light.Update(2f);
                Assert.False(light.IsOn);
            });
        }

        [Fact]
        public void BeaconFlashesByItsAircraftsTimer()
        {
            WithSwitch("beacon", setSwitch =>
            {
                UserAircraft aircraft = new UserAircraft { Configuration = new AircraftConfiguration { FullName = "Boeing 737-800" } };
                AircraftLight light = new AircraftLight(aircraft, AircraftLightingType.Boeing737NGBeacon, -1, -1, -1);
                setSwitch(SwitchState.On);
                light.Update(0.1f);
                Assert.True(light.IsOn);
                light.Update(0.35f);
                Assert.False(light.IsOn);
                light.Update(0.3f);
                Assert.True(light.IsOn);
            });
        }
    }
}
