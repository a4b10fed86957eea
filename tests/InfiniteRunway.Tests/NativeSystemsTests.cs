using System.Collections.Generic;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using Xunit;
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
using NativeVector3 = Alvatec.RenleLix.Native.Core.Vector3;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// The aircraft's subsystems on the flight model's variables: a battery powering gyros, a fuel
    /// tank under an engine's flow, a tank's weight on its gear leg, the TCAS filling its display
    /// slots from the traffic.
    /// </summary>
    [Collection("Aircraft")]
    public class NativeSystemsTests
    {
        [Fact]
        public void BatteryPowersOnlySubsystemsItsVoltageRuns()
        {
            GenericAircraftSystems systems = new GenericAircraftSystems(new AircraftConfiguration(), null);
            Battery battery = new Battery { AircraftSystems = systems, IsOn = true, Voltage = 115, AmpsHr = 10 };
            Gyroscope gyro = new Gyroscope { AircraftSystems = systems, VoltageLimit = 100 };
            Gyroscope gyro2 = new Gyroscope { AircraftSystems = systems, VoltageLimit = 200 };
            foreach (Gyroscope g in new[] { gyro, gyro2 })
            {
                g.configuration.Voltage = 115;
                g.configuration.StartRate = 5;
                g.IsOn = true;
                battery.AddPoweredSubSystem(g);
            }
            battery.Update(2f);
            // 115 V runs the 100 V gyro, which spins up 5 a second for 2 s: 10 of its 55, 18.2% on the gauge.
            Assert.Equal(115f, gyro.GetVoltage());
            Assert.Equal(10f, gyro.RPM);
            Assert.Equal(10f / 55f * 100f, NativeUserAircraft.Instance.GetVariable("VC_N1").Value, 3);
            Assert.Equal(0f, gyro2.RPM);
        }

        [Fact]
        public void FuelTankCountsTheEnginesFlow()
        {
            UserAircraft aircraft = new UserAircraft();
            GenericAircraftSystems systems = new GenericAircraftSystems(new AircraftConfiguration(), aircraft);
            systems.Engines = new IAircraftEngine[] { new GenericTurbineEngine(systems, new EngineDefinition()) { FuelFlow = 3600 } };
            aircraft.Systems = systems;
            GenericFuelTank tank = new GenericFuelTank { AircraftSystems = systems, Name = "Left", Capacity = 1000, Remaining = 500 };
            tank.Update(2f);
            // 3600 kg/h is 1 kg/s, over 2 s at 2.7248 kg a gallon: 0.734 gal.
            Assert.Equal(2 / 2.7248, tank.Consumed, 4);
            Assert.Equal(0.5f, NativeUserAircraft.Instance.GetVariable("Level").Value, 4);

            // A full tank has used nothing yet: only the 0.734 gal of these 2 s.
            GenericFuelTank full = new GenericFuelTank { AircraftSystems = systems, Name = "Left", Capacity = 1000, Remaining = 1000 };
            full.Update(2f);
            Assert.Equal(2 / 2.7248, full.Consumed, 4);
        }

        // With 5000 kg on the gear, the 500 kg left tank's weight goes onto the left leg, whole.
        [Fact]
        public void TankWeightGoesOntoTheGearLegOnItsSide()
        {
            UserAircraft aircraft = new UserAircraft();
            AircraftConfiguration configuration = new AircraftConfiguration
            {
                WeightPointDefinitions = new[] { new WeightPointDefinition(new Vector3(-5, 0, 0), Vector3.One, 500, "Left") { WeightPointType = WeightPointType.FuelTank, MaxMass = 1000 } }
            };
            GenericAircraftSystems systems = new GenericAircraftSystems(configuration, aircraft) { Engines = new IAircraftEngine[0] };
            var pad = NativeUserAircraft.Instance.ContactPad;
            pad.ExtendedLandingGearWeight = new NativeVector3(1000, 2000, 2000);
            try
            {
                systems.Update(0.1f);
                Assert.Equal(500f, pad.ContactWeights[1].Z);
            }
            finally
            {
                pad.ExtendedLandingGearWeight = new NativeVector3();
                pad.ContactWeights[1] = new NativeVector3();
            }
        }

        [Fact]
        public void TcasShowsTrafficInAltitudeBands()
        {
            UserAircraft aircraft = new UserAircraft();
            aircraft.State.AltitudeMSL = 3000;
            aircraft.Traffic.Traffic.Add(new Dictionary<string, double> { ["heading"] = 90, ["relative-position"] = 0.3, ["relative-vertical-speed"] = -500, ["relative-position2"] = 1, ["altitude"] = 3520 });
            aircraft.Traffic.Traffic.Add(new Dictionary<string, double> { ["heading"] = 180 });
            aircraft.Traffic.Traffic.Add(new Dictionary<string, double> { ["heading"] = 270, ["relative-position"] = 0.3, ["relative-vertical-speed"] = 500, ["relative-position2"] = 1, ["altitude"] = 2480 });
            TCAS tcas = new TCAS { AircraftSystems = new GenericAircraftSystems(new AircraftConfiguration(), aircraft) };
            tcas.Update(0.1f);
            // 520 ft above rounds to 500: five 100 ft bands, -400 each.
            Assert.Equal(1f, NativeUserAircraft.Instance.GetVariable("VC_TCAS[1].Active").Value);
            Assert.Equal(90f, NativeUserAircraft.Instance.GetVariable("VC_TCAS[1].Hdg").Value);
            Assert.Equal(-2000f, NativeUserAircraft.Instance.GetVariable("VC_TCAS[1].Vert").Value);
            Assert.Equal(0f, NativeUserAircraft.Instance.GetVariable("VC_TCAS[2].Active").Value);
            // 520 ft below takes the same five bands the other way.
            Assert.Equal(2000f, NativeUserAircraft.Instance.GetVariable("VC_TCAS[3].Vert").Value);
            Assert.Equal(0f, NativeUserAircraft.Instance.GetVariable("VC_TCAS[9].Active").Value);
        }
    }
}
