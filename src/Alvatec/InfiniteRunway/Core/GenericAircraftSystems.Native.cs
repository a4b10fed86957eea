using Alvatec.Framework.Vars;
using Alvatec.Physics;
using Newtonsoft.Json;
#if IPHONE
using NativeAircraftSystems = Alvatec.InfiniteRunway.iOS.Core.AircraftSystems;
using NativeContactPad = Alvatec.InfiniteRunway.iOS.Core.ContactPad;
using NativeControlInput = Alvatec.InfiniteRunway.iOS.Core.Input.ControlInput;
using NativePhysicsUpdateFlags = Alvatec.InfiniteRunway.iOS.Core.Physics.PhysicsUpdateFlags;
using NativeRegion = Alvatec.InfiniteRunway.iOS.Core.Geometry.Region;
using NativeUserAircraft = Alvatec.InfiniteRunway.iOS.Core.UserAircraft;
using NativeVector2 = Alvatec.InfiniteRunway.iOS.Core.Vector2;
using NativeVector3 = Alvatec.InfiniteRunway.iOS.Core.Vector3;
#else
using NativeAircraftSystems = Alvatec.RenleLix.Native.Core.AircraftSystems;
using NativeContactPad = Alvatec.RenleLix.Native.Core.ContactPad;
using NativeControlInput = Alvatec.RenleLix.Native.Core.Input.ControlInput;
using NativePhysicsUpdateFlags = Alvatec.RenleLix.Native.Core.Physics.PhysicsUpdateFlags;
using NativeRegion = Alvatec.RenleLix.Native.Core.Geometry.Region;
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
using NativeVector2 = Alvatec.RenleLix.Native.Core.Vector2;
using NativeVector3 = Alvatec.RenleLix.Native.Core.Vector3;
#endif
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Fuel tanks from the configuration's weight points, fuel dumping and the gear contact pad's weights, and the start-up, through the native flight model.
    /// </summary>
    public partial class GenericAircraftSystems
    {
        Gyroscope gyroscope = null;

        TCAS tcas = null;

        public Gyroscope Gyroscope
        {
            set
            {
                gyroscope = value;
            }
        }

        public TCAS TCAS
        {
            set
            {
                tcas = value;
            }
        }

        public void AircraftVar(Action action)
        {
            NativeAircraftSystems.Instance.AircraftVar(action);
        }

        public void SetVariableValue(string name, object value, bool updateForGlass)
        {
            NativeUserAircraft.Instance.SetVariableValue(name, value, updateForGlass);
        }

        bool OnGround()
        {
            return aircraft != null && aircraft.State.IsOnGround;
        }

        /// <summary>
        /// Every tank stops dumping.
        /// </summary>
        void StopFuelDumping()
        {
            NativeUserAircraft.Instance.ContactPad.FuelDumpState = FuelDumpState.None;
            foreach (GenericFuelTank tank in allFuelTanks)
                tank.StopDumping();
        }

        private void CreateFuelTanks(AircraftConfiguration configuration)
        {
            if (configuration.Info.Type == "Airline")
            {
                float capacity = configuration.Info.Capacity ?? 14000;
                allFuelTanks = new GenericFuelTank[1];
                allFuelTanks[0] = new GenericFuelTank
                {
                    Capacity = capacity,
                    Consumed = 0,
                    DisableFuelComsumption = true,
                    Name = "LowFuel",
                    Remaining = capacity,
                    WeightPoint = null
                };
                selectedFuelTanks = allFuelTanks;
                return;
            }
            var tanks = new List<GenericFuelTank>();
            tankWeightPoints = new Alvatec.Physics.WeightPointDefinition[0];
            if (configuration.Filesystem.FuelTanks.Length > 0)
            {
                tankWeightPoints = configuration.Filesystem.FuelTanks;
            }
            else if (configuration.WeightPoints.FuelTanks.Length > 0)
            {
                tankWeightPoints = configuration.WeightPoints.FuelTanks;
            }
            
            float waterCapacityGallons = 10f;
            int index = 0;
            double consumptionStart = 0.37;
            WeightPointDefinition[] fuelTanks = configuration.WeightPoints.FuelTanks;
            foreach (WeightPointDefinition weightPointDefinition in fuelTanks)
            {
                double tankCapacity = (float)(index + 1) * (double)(weightPointDefinition.Capacity - waterCapacityGallons) / (float)fuelTanks.Length;
                GenericFuelTank genericFuelTank = new GenericFuelTank();
                genericFuelTank.Capacity = tankCapacity;
                genericFuelTank.Remaining = 0;
                genericFuelTank.Index = index;
                genericFuelTank.WeightPoint = weightPointDefinition;
                genericFuelTank.Name = weightPointDefinition.Name ?? string.Format("Tank {0}", index + 1);

                genericFuelTank.ConsumptionStartValue = consumptionStart;
                tanks.Add(genericFuelTank);
                consumptionStart = tankCapacity;
                index++;
            }
            GenericFuelTank lowFuelTank = new GenericFuelTank();
            lowFuelTank.Capacity = tanks.Sum((t) => t.Capacity);
            lowFuelTank.Consumed = 0;
            lowFuelTank.DisableFuelComsumption = true;
            lowFuelTank.Name = "LowFuel";
            lowFuelTank.Remaining = lowFuelTank.Capacity;
            lowFuelTank.WeightPoint = null;
            tanks.Add(lowFuelTank);
            allFuelTanks = tanks.ToArray();
            selectedFuelTanks = new GenericFuelTank[tankWeightPoints.Length];
            for (int j = 0; j < selectedFuelTanks.Length; j++)
            {
                selectedFuelTanks[j] = allFuelTanks[j];
            }
        }

        partial void UpdateNativeVariables(float dt)
        {
            if (OnGround())
            {
                NativeControlInput.StabilizerLower();
            }
        }

        partial void UpdateFuelAndContacts(float dt)
        {
            // Don't allow fuel dumping when we're not flying. 
            if (UserAircraft.Instance.Altitude < BugFixes.Fix038Params.LowAltitudeThreshold)
                StopFuelDumping();

            if (!NativeUserAircraft.Instance.PhysicsFlags.Equals(0))
            {
                NativeUserAircraft.Instance.PhysicsFlags = NativePhysicsUpdateFlags.All;
            }
            NativeContactPad contactPad = NativeUserAircraft.Instance.ContactPad;
            bool onGround = NativeUserAircraft.Instance.OnGround;
            bool hasBeenOnGround = NativeUserAircraft.Instance.HasBeenOnGround;
            for (int i = 0; i < tankWeightPoints.Length; i++)
            {
                WeightPointDefinition weightPointDefinition = tankWeightPoints[i];
                if (!(weightPointDefinition.Name == "LowFuel"))
                {
                    GenericFuelTank genericFuelTank = allFuelTanks[i];
                    if (genericFuelTank == null)
                    {
                        allFuelTanks[i] = (genericFuelTank = new GenericFuelTank());
                        genericFuelTank.Capacity = tankWeightPoints[i].Capacity;
                        genericFuelTank.Remaining = tankWeightPoints[i].Capacity;
                        genericFuelTank.WeightPoint = tankWeightPoints[i];
                        genericFuelTank.ResetConsumption();
                        if (i < 4)
                        {
                            genericFuelTank.ConsumptionStartValue = 0.47000000000000003 + (double)(float)i * 0.1;
                        }
                        else
                        {
                            genericFuelTank.ConsumptionStartValue = 0.87;
                        }
                    }
                    genericFuelTank.FuelDumpState = contactPad.FuelDumpState;
                    if (lastWeightUpdateTime > -2)
                    {
                        float elapsed = dt;
                        if (genericFuelTank.FuelDumpState != 0)
                        {
                            double dumpedKg = genericFuelTank.WeightPoint.DumpRate * (double)aircraft.DumpValve * (double)elapsed / 60;
                            dumpedKg += (double)reverseRestrictions;
                            genericFuelTank.Consumed += dumpedKg;
                            SimLogger.Log("Dumping {0} kg of fuel from \"{1}\" ({2} kg remaining)", dumpedKg, genericFuelTank.Name, genericFuelTank.Remaining);
                            if (genericFuelTank.Remaining <= 0)
                            {
                                SimLogger.Log("Fuel tank \"{0}\" is empty, stopping dump", genericFuelTank.Name);
                                StopFuelDumping();
                            }
                        }
                        if (BugFixes.EnableBugFixes && onGround && !hasBeenOnGround && i < 4 && i != 0 && i != 3)
                        {
                            WeightPointDefinition firstTankWeightPoint = tankWeightPoints[0];
                            GenericFuelTank firstTank = allFuelTanks[0];
                            if (firstTank != null && ((firstTankWeightPoint.Position.X < 0 && genericFuelTank.WeightPoint.Position.X > 0) || (firstTankWeightPoint.Position.X > 0 && genericFuelTank.WeightPoint.Position.X < 0)))
                            {
                                SimLogger.Log("[BUGFIX][FUEL 010] Preventing fuel exchange between opposing wings  {0} - {1}", firstTankWeightPoint.Name, genericFuelTank.Name);
                                firstTank.FuelDumpState = FuelDumpState.None;
                            }
                        }
                    }
                    int index = contactPad.GetIndex((NativeRegion)weightPointDefinition.Region, (NativeVector2)weightPointDefinition.Position);
                    if (index >= 0)
                    {
                        NativeVector3 extendedLandingGearWeight = contactPad.ExtendedLandingGearWeight;
                        NativeVector3 extendedLandingGearGround = contactPad.ExtendedLandingGearGround;
                        NativeVector3[] contactWeights = contactPad.ContactWeights;
                        double totalGearWeight = 0;
                        for (int j = 0; j < extendedLandingGearWeight.Count; j++)
                        {
                            totalGearWeight += extendedLandingGearWeight[j];
                        }
                        if (totalGearWeight > 1)
                        {
                            double gearWeightScale = totalGearWeight / 5000;
                            contactWeights[index] = new NativeVector3(0, 0, (float)((double)weightPointDefinition.Weight * gearWeightScale)) + contactWeights[index];
                        }
                        else
                        {
                            contactWeights[index] = new NativeVector3();
                        }
                    }
                }
            }
            float fuelDumped = (float)allFuelTanks[0].Consumed;
            NativeUserAircraft.Instance.SetFuelDumped(fuelDumped);


            lastWeightUpdateTime = dt;
        }

        partial void AutoStartNative(bool skipStartupSequence)
        {
            if (skipStartupSequence)
            {
                NativeAircraftSystems.Instance.AircraftVar(delegate
                {
                    aircraft.AutoStart();
                    foreach (IAircraftEngine aircraftEngine in engines)
                    {
                        if (Array.IndexOf(engines, aircraftEngine) < 2)
                        {
                            AgsHacks.FixElectricalStarterState(aircraftEngine);
                        }
                        else if (hasReverseThrust)
                        {
                            AgsHacks.FixElectricalStarterState(aircraftEngine);
                        }
                    }
                    NativeUserAircraft.Instance.TriggerGearRetract();
                    aircraft.ResetStabilizerSpeedMeters();
                });
            }
        }
    }
}
